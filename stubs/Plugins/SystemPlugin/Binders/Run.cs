// Stand-in for the System plugin's run-application binder: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.SystemPlugin.Binders.Run
{
    public class RunBinder : GenericBinder
    {
    }
}
