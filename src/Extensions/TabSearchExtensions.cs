/*
 * Maps a tab search mode between WebBrowserTabSearch and SwitchTabByEnum in both directions,
 * matching Domain, Url, Id and Title by name. Each direction sends any value outside those four to
 * Title. A round trip therefore keeps the four named values and turns anything else into Title.
 */
using BelveNex.Plugins.Dissection;

namespace BelveNex.Recorder.Core.Extensions
{
    /// <summary>
    /// Converts tab search modes. Kept apart from the WPF tree helpers, whose class cannot be
    /// loaded without WPF.
    /// </summary>
    public static class TabSearchExtensions
    {
        public static SwitchTabByEnum Convert(this WebBrowserTabSearch source)
        {
            switch (source)
            {
                case WebBrowserTabSearch.Domain:
                    return SwitchTabByEnum.Domain;
                case WebBrowserTabSearch.Url:
                    return SwitchTabByEnum.Url;
                case WebBrowserTabSearch.Id:
                    return SwitchTabByEnum.Id;
                case WebBrowserTabSearch.Title:
                // An unlisted value, such as an integer cast to the enum that has no named member,
                // falls through to Title here rather than throwing.
                default:
                    return SwitchTabByEnum.Title;
            }
        }

        public static WebBrowserTabSearch Convert(this SwitchTabByEnum source)
        {
            switch (source)
            {
                case SwitchTabByEnum.Domain:
                    return WebBrowserTabSearch.Domain;
                case SwitchTabByEnum.Url:
                    return WebBrowserTabSearch.Url;
                case SwitchTabByEnum.Id:
                    return WebBrowserTabSearch.Id;
                case SwitchTabByEnum.Title:
                default:
                    return WebBrowserTabSearch.Title;
            }
        }
    }
}
