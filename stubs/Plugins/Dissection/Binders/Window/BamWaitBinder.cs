// Stand-in for the Dissection plugin's wait-for-window binder: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Window
{
    public class BamWaitBinder : GenericBinder
    {
        public string WindowTitle { get; set; }

        public bool IsFilteredByWindowTitle { get; set; }
    }
}
