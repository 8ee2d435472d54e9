/*
 * Declares browser element picking together with web session bookkeeping. StartSelection begins a
 * pick that is reported through start, change and end events. Sessions are added, renamed or
 * deleted, and looked up by name for a marker, browser info or open-session parameter and binder.
 */
using BelveNex.Plugins.Dissection;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Accessibility.UI;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Plugins;

namespace BelveNex.Recorder.Core.Helpers
{
    public interface IWebSelector
    {
        event OnObjectSelectionStarted SelectionStarted;
        event OnObjectSelectionChanged SelectionChanged;
        event OnBrowserSelectionEnded SelectionEnded;
        void StartSelection();
        void AddSession(IWebSession session);
        /// <summary>
        /// Renames by session id rather than by session object, unlike AddSession and
        /// DeleteSession.
        /// </summary>
        void RenameSessions(string sessionId, string newSessionName);
        void DeleteSession(IWebSession session);
        string GetSessionMarker(string sessionName);
        string GetRecorderNextSessionName();
        int GetRecorderSessionCount();
        bool IsAnyBelvenexSessionAvailable();
        BrowserInfoConstruct GetBrowserInfo(string sessionName);
        (AmlParam Param, IDataBinder Binder) GetOpenSessionInfo(string sessionname);
    }
}
