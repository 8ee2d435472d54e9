// Stand-in for the Core plugin's wait binder: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Core.Binders.Wait
{
    public class WaitTimeBinder : GenericBinder
    {
    }
}
