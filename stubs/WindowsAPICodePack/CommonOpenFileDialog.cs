// Stand-in for the Windows API Code Pack's open dialog (not served as a package here): it hands on
// to WPF's own folder and file dialogs.
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel,
    }

    public class CommonOpenFileDialog : System.IDisposable
    {
        public bool IsFolderPicker { get; set; }
        public string DefaultFileName { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            CommonItemDialog dialog = IsFolderPicker
                ? new OpenFolderDialog { FolderName = DefaultFileName ?? string.Empty }
                : new OpenFileDialog { FileName = DefaultFileName ?? string.Empty };
            dialog.InitialDirectory = InitialDirectory ?? string.Empty;
            if (dialog.ShowDialog() != true)
                return CommonFileDialogResult.Cancel;

            FileName = dialog is OpenFolderDialog folder ? folder.FolderName : ((OpenFileDialog)dialog).FileName;
            return CommonFileDialogResult.Ok;
        }

        // The Code Pack's dialog holds a native dialog to release; WPF's dialogs hold nothing.
        public void Dispose()
        {
        }
    }
}
