// Stand-in for the BelveNex task builder's resources: the expression builder's two XML documents
// (the AM and BPA editions) in their plainest form, one group per kind of expression.
namespace BelveNex.Resources.TaskBuilder
{
    public static class R
    {
        public static string ExpressionBuilderAMXML =>
            "<ExpressionBuilder><ExpressionGroup ID=\"InsertVariable\" /><ExpressionGroup ID=\"InsertArray\" /><ExpressionGroup ID=\"LocalVariables\" /></ExpressionBuilder>";

        public static string ExpressionBuilderBPAXML =>
            "<ExpressionBuilder><ExpressionGroup ID=\"InsertVariable\" /><ExpressionGroup ID=\"InsertArray\" /><ExpressionGroup ID=\"LocalVariables\" /></ExpressionBuilder>";
    }
}
