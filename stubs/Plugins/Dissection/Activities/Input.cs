// Stand-in for the Dissection plugin's mouse and keyboard activities: each names its AML element and its binder.
namespace BelveNex.Plugins.Dissection.Activities.Input
{
    using BelveNex.Plugins.Dissection.Binders.Input;

    [Activity("AMMOUSECLICK", BinderType = typeof(ClickMouseBinder))]
    public class ClickMouseActivity : ActivityInfo
    {
    }

    [Activity("AMMOUSEMOVE", BinderType = typeof(MoveMouseBinder))]
    public class MoveMouseActivity : ActivityInfo
    {
    }

    [Activity("AMSENDKEYS", BinderType = typeof(SendKeystrokesBinder))]
    public class SendKeystrokesActivity : ActivityInfo
    {
    }

    [Activity("AMHOLDKEY", BinderType = typeof(HoldKeyBinder))]
    public class HoldKeyActivity : ActivityInfo
    {
    }

    [Activity("AMRELEASEKEY", BinderType = typeof(ReleaseKeyBinder))]
    public class ReleaseKeyActivity : ActivityInfo
    {
    }
}
