// Stand-in for the BelveNex Dissection plugin's report of a browser selection: what the user
// picked in a recorder web session.
using System;
using BelveNex.Accessibility;
using BelveNex.Plugins.Dissection.Shelob;

namespace BelveNex.Plugins.Dissection
{
    public class BrowserSelectionEndedEventArgs : EventArgs
    {
        public IWindow Window { get; set; }
        public BrowserInteractionTarget Target { get; set; }
        public string SessionName { get; set; }
        public string SessionTabInfo { get; set; }
        public string SelectedTabTitle { get; set; }
        public LocatedElement Element { get; set; }
        public int MatchIndex { get; set; }
        public LocatedElement ParentTableElement { get; set; }
        public int ParentTableMatchIndex { get; set; }
    }

    public delegate void OnBrowserSelectionEnded(object sender, BrowserSelectionEndedEventArgs args);
}
