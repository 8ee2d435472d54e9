// Stand-in for the BelveNex browser automation (Shelob) Selenium core: where the browser plugin
// keeps its WebDriver session files, and the page elements a Selenium session finds. No browser
// runs here, so no session file is written and no element is found.
using System;
using System.Collections.Generic;
using System.IO;

namespace BelveNex.Plugins.Dissection.Shelob.Cores.Selenium
{
    public static class BrowserSelenium
    {
        /// <summary>
        /// The folder of the WebDriverData_&lt;window handle&gt;.data files of the open sessions.
        /// </summary>
        public static string GetWebDriverDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "BelveNex", "WebDriver")).FullName;
        }
    }
}

namespace BelveNex.Plugins.Dissection.Shelob.Cores.Selenium.HtmlElements
{
    /// <summary>
    /// An element as the WebDriver reports it.
    /// </summary>
    public class SeleniumElement
    {
        public SeleniumElement(string tag, IEnumerable<HtmlAttribute> attributes, string framePath)
        {
            Tag = tag;
            Attributes = attributes;
            FramePath = framePath;
        }

        public string Tag { get; }
        public IEnumerable<HtmlAttribute> Attributes { get; }
        public string FramePath { get; }

        /// <summary>
        /// The element the XPath leads to from this one; the WebDriver's search runs in the
        /// browser, which is not here.
        /// </summary>
        public SeleniumElement FindElementByXPath(string xpath)
        {
            throw new InvalidOperationException("No browser session is running.");
        }
    }

    /// <summary>
    /// A page element found in a Selenium session.
    /// </summary>
    public class HtmlElement
    {
        public HtmlElement(SeleniumElement seleniumElement)
        {
            SeleniumElement = seleniumElement;
        }

        public SeleniumElement SeleniumElement { get; }
        public string Tag => SeleniumElement.Tag;
        public IEnumerable<HtmlAttribute> Attributes => SeleniumElement.Attributes;
    }
}
