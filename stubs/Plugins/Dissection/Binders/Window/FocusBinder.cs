// Stand-in for the Dissection plugin's window focus binder: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Window
{
    public class FocusBinder : GenericBinder
    {
        public string WindowTitle { get; set; }
        public bool IsFilteredByWindowTitle { get; set; }
        public string WindowClass { get; set; }
        public bool IsFilteredByWindowClass { get; set; }
        public string WindowHandle { get; set; }
        public bool IsFilteredByWindowHandle { get; set; }
    }
}
