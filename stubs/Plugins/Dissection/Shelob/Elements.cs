// Stand-in for the BelveNex browser automation (Shelob) element model: a page element found in a
// browser, its locator attributes and the browsers it knows. No browser runs here.
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins.Dissection.Shelob.Cores.Selenium.HtmlElements;

namespace BelveNex.Plugins.Dissection.Shelob
{
    public enum BrowserType
    {
        Chrome,
        ChromeNet,
        Firefox,
        Edge,
        InternetExplorer,
        UrlFile,
    }

    public static class BrowserTypeExtensions
    {
        /// <summary>
        /// The browser's name as the user knows it.
        /// </summary>
        public static string GetLabel(this BrowserType browserType)
        {
            switch (browserType)
            {
                case BrowserType.Edge:
                    return "Microsoft Edge";
                case BrowserType.InternetExplorer:
                    return "Internet Explorer";
                case BrowserType.UrlFile:
                    return "URL file";
                default:
                    return browserType.ToString();
            }
        }
    }

    /// <summary>
    /// How the browser-side selection picks an element under the pointer.
    /// </summary>
    public enum SelectionMode
    {
        DescendantElement,
    }

    public class HtmlAttribute
    {
        /// <summary>
        /// The attributes that locate an element with no id or name, in the order they are tried.
        /// </summary>
        public static IEnumerable<string> SeleniumCommonAttributes { get; } = new[] { "class", "type", "value", "href", "src", "title", "alt" };

        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A page element with the frame path it was found in.
    /// </summary>
    public class LocatedElement
    {
        private readonly IDictionary<string, string> m_Attributes;

        public LocatedElement(string tag, IDictionary<string, string> attributes, string path)
        {
            Tag = tag;
            m_Attributes = attributes;
            Path = path;
        }

        /// <summary>
        /// The element as found in the browser, in the frame at the path.
        /// </summary>
        public LocatedElement(HtmlElement element, string path)
            : this(element.Tag, element.Attributes.ToDictionary(a => a.Name, a => a.Value), path)
        {
            Element = element;
        }

        public string Tag { get; }
        public string Path { get; }
        public string Id => GetAttribute("id");
        public string Name => GetAttribute("name");

        /// <summary>
        /// The browser's own element, when it was found through one.
        /// </summary>
        public HtmlElement Element { get; }

        /// <summary>
        /// The 1-based position of the element among those its locator finds.
        /// </summary>
        public int MathcNo { get; set; }

        public string GetAttribute(string name) => m_Attributes.TryGetValue(name, out var value) ? value : null;
    }
}
