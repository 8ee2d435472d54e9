/*
 * Declares position picking: StartSelection begins it and PositionSelectionEnded reports its end.
 */
using BelveNex.Accessibility.UI;
using BelveNex.Accessibility.UI.Bindings;

namespace BelveNex.Recorder.Core.Helpers
{
    public interface IPositionSelector
    {
        event OnPositionSelectionEnded PositionSelectionEnded;
        void StartSelection();
    }
}
