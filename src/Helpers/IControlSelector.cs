/*
 * Declares control picking: StartSelection begins it, and three events report its start, each
 * change and its end.
 */
using BelveNex.Accessibility.UI;

namespace BelveNex.Recorder.Core.Helpers
{
    public interface IControlSelector
    {
        event OnObjectSelectionStarted SelectionStarted;
        event OnObjectSelectionChanged SelectionChanged;
        event OnObjectSelectionEnded SelectionEnded;
        void StartSelection();
    }
}
