// Stand-in for the Core plugin's variable binder: the properties are saved to and loaded from the
// step's AML.
namespace BelveNex.Plugins.Core.Binders.Variable
{
    public class CreateVariableBinder : GenericBinder
    {
        public string VariableName { get; set; }

        /// <summary>
        /// Whether the variable is a parameter of the task.
        /// </summary>
        public bool Parameter { get; set; }
    }
}
