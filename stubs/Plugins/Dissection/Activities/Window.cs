// Stand-in for the Dissection plugin's window activities: each names its AML element and its binder.
namespace BelveNex.Plugins.Dissection.Activities.Window
{
    using BelveNex.Plugins.Dissection.Binders.Window;

    [Activity("AMWINDOWFOCUS", BinderType = typeof(FocusBinder))]
    public class BamFocusActivity : ActivityInfo
    {
    }

    [Activity("AMWAITWINDOW", BinderType = typeof(BamWaitBinder))]
    public class BamWaitActivity : ActivityInfo
    {
    }
}
