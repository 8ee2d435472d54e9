// Stand-in for the BelveNex browser automation (Shelob) adapters: the connection to a browser
// window through which page elements are picked and found. No browser runs here, so no adapter
// is ever attached and nothing is found.
using System;
using System.Collections.Generic;
using BelveNex.Plugins.Dissection.Shelob.Cores.Selenium.HtmlElements;

namespace BelveNex.Plugins.Dissection.Shelob.Adapters
{
    public abstract class BrowserAdapter
    {
        /// <summary>
        /// The process name of each browser.
        /// </summary>
        public static IEnumerable<KeyValuePair<BrowserType, string>> BrowserProcessNames { get; } = new[]
        {
            new KeyValuePair<BrowserType, string>(BrowserType.Chrome, "chrome"),
            new KeyValuePair<BrowserType, string>(BrowserType.Firefox, "firefox"),
            new KeyValuePair<BrowserType, string>(BrowserType.Edge, "msedge"),
            new KeyValuePair<BrowserType, string>(BrowserType.InternetExplorer, "iexplore"),
        };

        public BrowserType BrowserType { get; protected set; }

        public bool IsAttachable() => false;

        public void AttachTo(IntPtr windowHandle, string windowTitle, string sessionName)
        {
        }

        public void BeginSelection(SelectionMode mode)
        {
        }

        /// <summary>
        /// The element picked since BeginSelection; none here.
        /// </summary>
        public LocatedElement EndSelection() => null;

        public HtmlElement[] FindElements(string path, string id, string name, string tag, List<HtmlAttribute> attributes, string xpath) => new HtmlElement[0];
    }
}

namespace BelveNex.Plugins.Dissection.Shelob.Adapters.Selenium
{
    public class SeleniumAdapter : BrowserAdapter
    {
        private SeleniumAdapter(BrowserType browserType)
        {
            BrowserType = browserType;
        }

        /// <summary>
        /// The browsers a Selenium session can be opened in.
        /// </summary>
        public static IEnumerable<BrowserType> SeleniumSupportedBrowsers { get; } = new[] { BrowserType.Chrome, BrowserType.Firefox, BrowserType.Edge, BrowserType.InternetExplorer };

        public bool IsEdgeIEMode => false;

        public static SeleniumAdapter Create(IntPtr windowHandle) => new SeleniumAdapter(BrowserType.Chrome);

        /// <summary>
        /// Removes the selection script from the page.
        /// </summary>
        public void RemoveJs()
        {
        }
    }
}
