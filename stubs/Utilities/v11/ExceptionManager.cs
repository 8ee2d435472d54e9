// Stand-in for the BelveNex utilities' static exception reporter: it appends the caption and the
// exception to a log file in the user's temporary folder.
using System;
using System.IO;

namespace BelveNex.Utilities.v11
{
    public static class ExceptionManager
    {
        public static void HandleException(string caption, Exception ex)
        {
            File.AppendAllText(Path.Combine(InfoManager.GetUsersTempPath(), "BelveNex.Recorder.log"),
                $"{DateTime.Now:O} {caption}: {ex}{Environment.NewLine}");
        }
    }
}
