// Stand-in for the BelveNex utilities' static exception reporter: it appends the caption and the
// exception to the recorder's log file in the user's temporary folder.
using System;
using System.IO;

namespace BelveNex.Utilities.v11
{
    public static class ExceptionManager
    {
        public static string LogFileName => Path.Combine(InfoManager.GetUsersTempPath(), "BelveNex.Recorder.log");

        public static void HandleException(string caption, Exception ex)
        {
            WriteToLog(caption, ex.ToString());
        }

        internal static void WriteToLog(string source, string message)
        {
            File.AppendAllText(LogFileName, $"{DateTime.Now:O} {source}: {message}{Environment.NewLine}");
        }
    }
}
