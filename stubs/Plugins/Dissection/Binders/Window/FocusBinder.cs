// Stand-in for the Dissection plugin's window focus binder: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Window
{
    public class FocusBinder : GenericBinder
    {
    }
}
