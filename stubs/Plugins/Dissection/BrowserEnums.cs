// Stand-in for the Dissection plugin's settings of browser activities: how an element is clicked,
// checked, read or picked from a list, and how a tab is found.
namespace BelveNex.Plugins.Dissection
{
    public enum ClickAction
    {
        Click,
        DoubleClick,
        Down,
        Up,
    }

    public enum BtnToClick
    {
        Left,
        Right,
    }

    /// <summary>
    /// How a checkbox is set: on a control or on a page element.
    /// </summary>
    public enum CheckAction
    {
        Check,
        Uncheck,
        Toggle,
        CheckIf,
        UncheckIf,
    }

    /// <summary>
    /// What is read from an element.
    /// </summary>
    public enum HtmlAttributeType
    {
        Text,
    }

    public enum SwitchTabByEnum
    {
        Title,
        Domain,
        Url,
        Id,
    }
}

namespace BelveNex.Plugins.Dissection.Binders.BrowserSelenium
{
    /// <summary>
    /// Which items of a page list are selected.
    /// </summary>
    public enum ListItemSelectionMode
    {
        FirstWithGivenText,
        LastWithGivenText,
        AllWithGivenText,
        AtGivenIndex,
        AllItems,
    }
}
