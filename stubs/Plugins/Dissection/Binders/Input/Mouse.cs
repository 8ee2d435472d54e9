// Stand-in for the Dissection plugin's mouse binders: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Input
{
    public class ClickMouseBinder : GenericBinder
    {
    }

    public class MoveMouseBinder : GenericBinder
    {
    }
}
