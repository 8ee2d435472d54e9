// Stand-in for the BelveNex expression builder's contract with the step that opens it: the step
// supplies the builder's expression groups.
namespace BelveNex.ExpressionBuilder
{
    public interface IExpressionBuilderProvider
    {
        string GetExpressionBuilderXML();
    }
}
