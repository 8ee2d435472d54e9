namespace BelveNex.Recorder.Core.ViewModels.Base
{
    /// <summary>
    /// Marks what the step list can drag and drop; it is also the drag data's format.
    /// </summary>
    public interface IDropable
    {
    }
}
