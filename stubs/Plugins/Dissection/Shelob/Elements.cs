// Stand-in for the BelveNex browser automation (Shelob) element model: a page element found in a
// browser, its locator attributes and the browsers it knows. No browser runs here.
using System.Collections.Generic;

namespace BelveNex.Plugins.Dissection.Shelob
{
    public enum BrowserType
    {
        Chrome,
        Firefox,
        Edge,
        InternetExplorer,
        UrlFile,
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

        public string Tag { get; }
        public string Path { get; }
        public string Id => GetAttribute("id");
        public string Name => GetAttribute("name");

        public string GetAttribute(string name) => m_Attributes.TryGetValue(name, out var value) ? value : null;
    }
}
