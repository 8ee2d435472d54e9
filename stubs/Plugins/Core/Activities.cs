// Stand-in for the Core plugin's variable and wait activities: each names its AML element and its binder.
namespace BelveNex.Plugins.Core.Activities.Variable
{
    using BelveNex.Plugins.Core.Binders.Variable;

    [Activity("AMVARIABLE", BinderType = typeof(CreateVariableBinder))]
    public class CreateVariableActivity : ActivityInfo
    {
    }
}

namespace BelveNex.Plugins.Core.Activities.Wait
{
    using BelveNex.Plugins.Core.Binders.Wait;

    [Activity("AMWAIT", BinderType = typeof(WaitTimeBinder))]
    public class WaitTimeActivity : ActivityInfo
    {
    }
}
