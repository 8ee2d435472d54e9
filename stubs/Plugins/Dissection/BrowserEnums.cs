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

    public enum CheckAction
    {
        CheckCheckbox,
        UncheckCheckbox,
        ToggleCheckState,
        CheckIfCondition,
        UncheckIfCondition,
    }

    /// <summary>
    /// What is read from an element.
    /// </summary>
    public enum HtmlAttributeType
    {
        Text,
    }

    public enum ListItemSelectionMode
    {
        FirstWithGivenText,
        LastWithGivenText,
        AllWithGivenText,
        AtGivenIndex,
        AllItems,
    }

    public enum SwitchTabByEnum
    {
        Title,
        Domain,
        Url,
        Id,
    }
}
