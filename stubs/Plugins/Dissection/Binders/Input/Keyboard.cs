// Stand-in for the Dissection plugin's keyboard binders: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Input
{
    public class SendKeystrokesBinder : GenericBinder
    {
    }

    public class HoldKeyBinder : GenericBinder
    {
    }

    public class ReleaseKeyBinder : GenericBinder
    {
    }
}
