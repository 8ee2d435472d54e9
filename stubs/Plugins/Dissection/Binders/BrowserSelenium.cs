// Stand-in for the Dissection plugin's browser binders: the properties are saved to and loaded from the step's AML.
using System.Collections.Generic;
using BelveNex.Plugins.Dissection.Shelob;

namespace BelveNex.Plugins.Dissection.Binders.BrowserSelenium
{
    /// <summary>
    /// The locator of a page element, shared by the binders of activities on an element.
    /// </summary>
    public class BrowserBinder : GenericBinder
    {
        public string DomPath { get; set; }
        public bool IsFindByIdEnabled { get; set; }
        public string Id { get; set; }
        public bool IsFindByNameEnabled { get; set; }
        public string Name { get; set; }
        public bool IsFindByTagEnabled { get; set; }
        public string Tag { get; set; }
        public bool IsFindByAttributeEnabled { get; set; }
        public IList<HtmlAttribute> Attributes { get; set; } = new List<HtmlAttribute>();
        public bool IsFindByContentEnabled { get; set; }
        public string Content { get; set; }
        public bool UseSpecificMatch { get; set; }
        public string MatchIndex { get; set; }
    }

    public class AttachBinder : GenericBinder
    {
    }

    public class OpenBinder : GenericBinder
    {
    }

    public class CloseBinder : GenericBinder
    {
    }

    public class GetBinder : GenericBinder
    {
    }

    public class SetBinder : GenericBinder
    {
    }

    public class ExtractTableBinder : GenericBinder
    {
    }

    public class SelectListItemBinder : GenericBinder
    {
    }

    public class BackBinder : GenericBinder
    {
    }

    public class ForwardBinder : GenericBinder
    {
    }

    public class TriggerBinder : GenericBinder
    {
    }

    public class RefreshBinder : GenericBinder
    {
    }

    public class GetUrlBinder : GenericBinder
    {
    }

    public class NavigateBinder : GenericBinder
    {
    }

    public class NewTabBinder : GenericBinder
    {
    }

    public class SwitchTabBinder : GenericBinder
    {
    }

    public class CheckBinder : GenericBinder
    {
    }
}
