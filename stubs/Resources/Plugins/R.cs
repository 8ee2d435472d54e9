// Stand-in for the BelveNex plugins' string table: the texts of the shared file-browser text box,
// in plain English.
namespace BelveNex.Resources.Plugins
{
    public static class R
    {
        public static string CommonDialogError => "The dialog could not be opened.";
        public static string DefaultFileDialogTitle => "Select a file";
        public static string DefaultFileFilter => "All files (*.*)|*.*";
        public static string Error => "Error";
    }
}
