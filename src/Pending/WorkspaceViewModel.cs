namespace BelveNex.Recorder.Core.ViewModels
{
    /// <summary>
    /// Placeholder while ViewModels/WorkspaceViewModel.cs waits in the block of files not yet
    /// built; IDialogService names it. It goes when the workspace is built.
    /// </summary>
    public class WorkspaceViewModel
    {
    }
}
