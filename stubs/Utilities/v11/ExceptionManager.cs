// Stand-in for the BelveNex utilities' exception reporting: each reported exception is written,
// with its caption and the time, to Recorder.log in the user's temporary folder.
using System;
using System.IO;

namespace BelveNex.Utilities.v11
{
    public static class ExceptionManager
    {
        private static readonly object Gate = new object();

        public static string LogFileName => Path.Combine(InfoManager.GetUsersTempPath(), "Recorder.log");

        public static void HandleException(string caption, Exception ex)
        {
            lock (Gate)
                File.AppendAllText(LogFileName, $"{DateTime.Now:O} {caption}: {ex}{Environment.NewLine}");
        }
    }
}
