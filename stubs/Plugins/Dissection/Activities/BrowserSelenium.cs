// Stand-in for the Dissection plugin's browser activities: each names its AML element and its binder.
namespace BelveNex.Plugins.Dissection.Activities.BrowserSelenium
{
    using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;

    [Activity("AMBROWSERATTACH", BinderType = typeof(AttachBinder))]
    public class AttachActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSEROPEN", BinderType = typeof(OpenBinder))]
    public class OpenActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERCLOSE", BinderType = typeof(CloseBinder))]
    public class CloseActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERGET", BinderType = typeof(GetBinder))]
    public class GetActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERSET", BinderType = typeof(SetBinder))]
    public class SetActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSEREXTRACTTABLE", BinderType = typeof(ExtractTableBinder))]
    public class ExtractTableActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERSELECTLISTITEM", BinderType = typeof(SelectListItemBinder))]
    public class SelectListItemActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERBACK", BinderType = typeof(BackBinder))]
    public class BackActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERFORWARD", BinderType = typeof(ForwardBinder))]
    public class ForwardActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERCLICK", BinderType = typeof(TriggerBinder))]
    public class TriggerActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERREFRESH", BinderType = typeof(RefreshBinder))]
    public class RefreshActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERGETURL", BinderType = typeof(GetUrlBinder))]
    public class GetUrlActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERNAVIGATE", BinderType = typeof(NavigateBinder))]
    public class NavigateActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERNEWTAB", BinderType = typeof(NewTabBinder))]
    public class NewTabActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERSWITCHTAB", BinderType = typeof(SwitchTabBinder))]
    public class SwitchTabActivity : ActivityInfo
    {
    }

    [Activity("AMBROWSERCHECK", BinderType = typeof(CheckBinder))]
    public class CheckActivity : ActivityInfo
    {
    }
}
