// Stand-in for the Dissection plugin's binders of activities on a control: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Interactivity
{
    public class BamMoveMouseToObjectBinder : GenericBinder
    {
    }

    public class BamGetTextBinder : GenericBinder
    {
    }

    public class BamSetTextBinder : GenericBinder
    {
    }

    public class BamFocusBinder : GenericBinder
    {
    }

    public class BamCheckBinder : GenericBinder
    {
    }

    public class BamPressBinder : GenericBinder
    {
    }

    public class BamGetItemsBinder : GenericBinder
    {
    }

    public class BamSelectBinder : GenericBinder
    {
    }

    public class BamSetSelectedListItemBinder : GenericBinder
    {
    }

    public class BamGetSelectedTreeItemBinder : GenericBinder
    {
    }

    public class BamGetSelectedListItemBinder : GenericBinder
    {
    }
}
