// Stand-in for the BelveNex plugins' WPF control contracts: what the recorder's own TextBox
// implements and raises (validation feedback, expression-builder host, file-browser button).
namespace BelveNex.Plugins.UI.WPF.Controls
{
    public interface IValidatingControl
    {
        void FailValidation(string message);
    }

    public interface IExpressionBuilderControl
    {
    }

    public enum FileBrowserMode
    {
        None,
        FileOpen,
        SaveFile,
        FolderBrowserDialog,
    }

    public class FileBrowserButtonClickedEventArgs : global::System.EventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void OnFileBrowserButtonClicked(object sender, FileBrowserButtonClickedEventArgs e);
}
