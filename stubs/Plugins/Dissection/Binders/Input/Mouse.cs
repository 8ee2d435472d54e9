// Stand-in for the Dissection plugin's mouse binders: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Input
{
    public enum ClickType
    {
        SingleClick,
        DoubleClick,
        HoldButton,
        ReleaseButton,
    }

    public enum MouseButton
    {
        Left,
        Right,
        Middle,
    }

    /// <summary>
    /// Whether the mouse position is on the screen or relative to the focused window.
    /// </summary>
    public enum MousePositioning
    {
        Screen,
        Window,
    }

    public class ClickMouseBinder : GenericBinder
    {
        public ClickType Click { get; set; }
        public MouseButton Button { get; set; }
    }

    public class MoveMouseBinder : GenericBinder
    {
        public MousePositioning MousePositioning { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
    }
}
