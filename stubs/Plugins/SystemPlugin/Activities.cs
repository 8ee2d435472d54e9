// Stand-in for the System plugin's run-application activity: each names its AML element and its binder.
namespace BelveNex.Plugins.SystemPlugin.Activities.Run
{
    using BelveNex.Plugins.SystemPlugin.Binders.Run;

    [Activity("AMRUN", BinderType = typeof(RunBinder))]
    public class RunActivity : ActivityInfo
    {
    }
}
