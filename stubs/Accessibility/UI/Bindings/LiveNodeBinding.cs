// Stand-in for the BelveNex accessibility UI's live binding to a control and the controls below it.
using System.Collections.Generic;

namespace BelveNex.Accessibility.UI.Bindings
{
    public class LiveNodeBinding
    {
        public LiveNodeBinding(INode node, string label, IEnumerable<LiveNodeBinding> children)
        {
            Node = node;
            Label = label;
            Children = children;
        }

        public INode Node { get; }
        public string Label { get; }
        public IEnumerable<LiveNodeBinding> Children { get; }
    }
}
