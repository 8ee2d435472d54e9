// Stand-in for the Dissection plugin's activities on a control: each names its AML element and its binder.
namespace BelveNex.Plugins.Dissection.Activities.Interactivity
{
    using BelveNex.Plugins.Dissection.Binders.Interactivity;

    [Activity("AMOBJECTMOVEMOUSE", BinderType = typeof(BamMoveMouseToObjectBinder))]
    public class BamMoveMouseToObjectActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTGETTEXT", BinderType = typeof(BamGetTextBinder))]
    public class BamGetTextActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTSETTEXT", BinderType = typeof(BamSetTextBinder))]
    public class BamSetTextActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTFOCUS", BinderType = typeof(BamMoveMouseToObjectBinder))]
    public class BamFocusActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTCHECK", BinderType = typeof(BamCheckBinder))]
    public class BamCheckActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTPRESS", BinderType = typeof(BamMoveMouseToObjectBinder))]
    public class BamPressActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTGETITEMS", BinderType = typeof(BamGetItemsBinder))]
    public class BamGetItemsActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTSELECT", BinderType = typeof(BamSelectBinder))]
    public class BamSelectActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTSELECTLISTITEM", BinderType = typeof(BamSetSelectedListItemBinder))]
    public class BamSetSelectedListItemActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTGETSELECTEDTREEITEM", BinderType = typeof(BamGetSelectedTreeItemBinder))]
    public class BamGetSelectedTreeItemActivity : ActivityInfo
    {
    }

    [Activity("AMOBJECTGETSELECTEDLISTITEM", BinderType = typeof(BamGetSelectedListItemBinder))]
    public class BamGetSelectedListItemActivity : ActivityInfo
    {
    }
}
