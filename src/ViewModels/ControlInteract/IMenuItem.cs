/*
 * Describes a menu entry: a label, a default flag and the bound live node.
 */
using BelveNex.Accessibility.UI.Bindings;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public interface IMenuItem
    {
        bool IsDefault { get; set; }
        string Label { get; set; }
        LiveNodeBinding Node { get; set; }
    }
}
