// Stand-in for the BelveNex utilities' service contracts: exception reporting, help and the
// internal log.
using System;

namespace BelveNex.Utilities.v11
{
    public interface IExceptionManager
    {
        void HandleException(string caption, Exception ex);
    }

    public interface IHelpManager
    {
        void OpenTopic(HelpTopics topic);
        void OpenTopic(int helpId);
    }

    public interface IStringManager
    {
        void GuardedWriteToInternalLog(string source, string message);
    }

    public enum HelpTopics
    {
        None,
        RecorderWorkspace,
    }
}
