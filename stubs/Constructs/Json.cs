// Stand-in for the BelveNex JSON constructs that the expression builder's JSON picker names. The
// recorder has no JSON picker, so they carry nothing.
namespace BelveNex.Constructs.v11.Json
{
    public interface IJsonClient
    {
    }

    public enum JsonSelectType
    {
    }

    public enum JsonPickerMode
    {
    }
}
