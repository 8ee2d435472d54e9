// Stand-in for the BelveNex accessibility engine's classification of what was clicked in a
// browser window.
namespace BelveNex.Accessibility
{
    public enum BrowserInteractionTarget
    {
        Undefined,
        WebView,
        TabSelected,
        NewTabSelected,
        GoBack,
        GoForward,
        Refresh,
        CloseTab,
        Address,
        NewTab,
    }
}
