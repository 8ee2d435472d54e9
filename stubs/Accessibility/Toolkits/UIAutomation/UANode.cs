// Stand-in for the BelveNex accessibility engine's UI Automation node: a control as UI Automation
// reports it, with the properties of its path from the window. No engine runs here, so nothing
// creates one but its callers.
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Accessibility.Toolkits.UIAutomation
{
    public class UANode : INode
    {
        public IWindow Window { get; set; }
        public INode Parent { get; set; }
        public IEnumerable<INode> Children { get; set; } = Enumerable.Empty<INode>();
        public BoundingRect BoundingRectangle { get; set; }
        public IEnumerable<AccessibleProperty> Properties { get; set; } = Enumerable.Empty<AccessibleProperty>();
        public IEnumerable<AccessibleProperty> BrowserProperties { get; set; } = Enumerable.Empty<AccessibleProperty>();

        /// <summary>
        /// The properties of the node's path (ParentPath: the control types from the window down,
        /// Class: the window class it sits in).
        /// </summary>
        public IEnumerable<AccessibleProperty> BaseNPathProperties { get; set; } = Enumerable.Empty<AccessibleProperty>();

        /// <summary>
        /// The nearest node up the tree (this one first when includeSelf) whose control type is
        /// the one given; null when there is none.
        /// </summary>
        public UANode GetAncestorOfControlType(string controlType, bool includeSelf)
        {
            var node = includeSelf ? this : Parent as UANode;
            while (node != null && !node.BrowserProperties.Any(p => p.Name == "Type" && p.Value == controlType))
                node = node.Parent as UANode;
            return node;
        }
    }
}
