// Stand-in for the Dissection plugin's browser binders: the properties are saved to and loaded from the step's AML.
using System.Collections.Generic;
using System.Globalization;
using BelveNex.Plugins.Dissection.Shelob;

namespace BelveNex.Plugins.Dissection.Binders.BrowserSelenium
{
    /// <summary>
    /// A binder of an activity in a recorder web session; the session name is saved as SESSION.
    /// </summary>
    public abstract class SessionBinder : GenericBinder
    {
        private const string SessionKey = "SESSION";

        public string SessionName { get; set; }


        public override void Load(AmlParam param, IGuiContext context)
        {
            base.Load(param, context);
            SessionName = param.GetString(SessionKey);
        }

        public override void Save(AmlParam param, IGuiContext context)
        {
            base.Save(param, context);
            param.Unset(SessionKey + "NAME");
            param.Set(SessionKey, SessionName);
        }
    }

    /// <summary>
    /// The locator of a page element, shared by the binders of activities on an element.
    /// </summary>
    public class BrowserBinder : SessionBinder
    {
        private const string AttributeCountKey = "ATTRIBUTES";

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

        private static string NameKey(int index) => "ATTRIBUTE" + index.ToString(CultureInfo.InvariantCulture) + "NAME";
        private static string ValueKey(int index) => "ATTRIBUTE" + index.ToString(CultureInfo.InvariantCulture) + "VALUE";

        private static int AttributeCount(AmlParam param) => int.TryParse(param.GetString(AttributeCountKey), NumberStyles.None, CultureInfo.InvariantCulture, out var count) ? count : 0;

        /// <summary>
        /// The attributes are read from ATTRIBUTES (their count) and ATTRIBUTE{i}NAME/VALUE.
        /// </summary>
        public override void Load(AmlParam param, IGuiContext context)
        {
            base.Load(param, context);
            Attributes = new List<HtmlAttribute>();
            for (var i = 0; i < AttributeCount(param); i++)
                Attributes.Add(new HtmlAttribute { Name = param.GetString(NameKey(i)), Value = param.GetString(ValueKey(i)) });
        }

        public override void Save(AmlParam param, IGuiContext context)
        {
            base.Save(param, context);
            for (var i = 0; i < AttributeCount(param); i++)
            {
                param.Unset(NameKey(i));
                param.Unset(ValueKey(i));
            }
            param.Set(AttributeCountKey, Attributes.Count.ToString(CultureInfo.InvariantCulture));
            for (var i = 0; i < Attributes.Count; i++)
            {
                param.Set(NameKey(i), Attributes[i].Name);
                param.Set(ValueKey(i), Attributes[i].Value);
            }
        }
    }

    public class AttachBinder : SessionBinder
    {
        public BrowserType BrowserType { get; set; }
        public string WindowHandle { get; set; }
        public bool MatchByWindowHandle { get; set; }
    }

    public class OpenBinder : SessionBinder
    {
        public BrowserType BrowserType { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// Whether the step waits until the page has loaded.
        /// </summary>
        public bool FinishLoading { get; set; }
    }

    public class CloseBinder : SessionBinder
    {
    }

    public class GetBinder : BrowserBinder
    {
        public HtmlAttributeType AttributeType { get; set; }

        /// <summary>
        /// Whether one match is read into ResultVariable, else every match into ResultDataset.
        /// </summary>
        public bool SingleMatch { get; set; }
        public string ResultVariable { get; set; }
        public string ResultDataset { get; set; }
    }

    public class SetBinder : BrowserBinder
    {
        public string NewValue { get; set; }
    }

    public class ExtractTableBinder : BrowserBinder
    {
        public string DatasetName { get; set; }
    }

    public class SelectListItemBinder : BrowserBinder
    {
        public ListItemSelectionMode SelectionMode { get; set; }

        /// <summary>
        /// The item text or index, as the selection mode needs.
        /// </summary>
        public string ActionParam { get; set; }
    }

    public class BackBinder : SessionBinder
    {
    }

    public class ForwardBinder : SessionBinder
    {
    }

    public class TriggerBinder : BrowserBinder
    {
        public ClickAction ClickActionMode { get; set; }
        public BtnToClick BtnToClickMode { get; set; }
        public bool WaitForInput { get; set; }
    }

    public class RefreshBinder : SessionBinder
    {
    }

    public class GetUrlBinder : SessionBinder
    {
        public string ResultVariable { get; set; }
    }

    public class NavigateBinder : SessionBinder
    {
        public string Url { get; set; }
    }

    public class NewTabBinder : SessionBinder
    {
        public string Url { get; set; }
        public bool FinishLoading { get; set; }
    }

    public class SwitchTabBinder : SessionBinder
    {
        public SwitchTabByEnum SearchBy { get; set; }
        public string Value { get; set; }
    }

    public class CheckBinder : BrowserBinder
    {
        public CheckAction CheckActionMode { get; set; }
        public string CheckIfText { get; set; }
        public string UncheckIfText { get; set; }

        /// <summary>
        /// The condition of the check mode: CheckIfText, or UncheckIfText when unchecking on a
        /// condition.
        /// </summary>
        public string Expression => CheckActionMode == CheckAction.UncheckIf ? UncheckIfText : CheckIfText;
    }
}
