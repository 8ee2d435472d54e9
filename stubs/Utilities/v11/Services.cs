// Stand-in for the BelveNex utilities' services: exceptions and the internal log go to the
// recorder's log file (see ExceptionManager), help records the topics it was asked for (no help
// viewer runs here), and the file and Win32 helpers the recorder calls (no window messages on
// Linux).
using System;
using System.Collections.Generic;
using System.IO;

namespace BelveNex.Utilities.v11
{
    public class StringService : IStringManager
    {
        public void GuardedWriteToInternalLog(string source, string message)
        {
            try
            {
                ExceptionManager.WriteToLog(source, message);
            }
            catch (IOException)
            {
                // The log is best effort; a locked or missing folder loses the line.
            }
        }
    }

    public class ExceptionService : IExceptionManager
    {
        public void HandleException(string caption, Exception ex)
        {
            ExceptionManager.HandleException(caption, ex);
        }
    }

    public class HelpService : IHelpManager
    {
        public List<string> OpenedTopics { get; } = new List<string>();

        public void OpenTopic(HelpTopics topic) => OpenedTopics.Add(topic.ToString());

        public void OpenTopic(int helpId) => OpenedTopics.Add(helpId.ToString());
    }

    public static class FileUtilities
    {
        public static string ReadAllText(string path) => File.ReadAllText(path);
    }

    public static class PInvokeMethods
    {
        public static ushort GlobalAddAtom(string name) => 0;

        public static bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam) => false;
    }
}
