// Stand-in for the BelveNex utilities' host information: whether the BPA hosts the recorder (only
// when set), and the user's temporary and preferences folders.
using System;
using System.IO;

namespace BelveNex.Utilities.v11
{
    public static class InfoManager
    {
        public static bool IsBPA { get; set; }

        public static string GetUsersTempPath()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "BelveNex")).FullName;
        }

        public static string GetDefaultRecorderUserPrefsPath()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Directory.CreateDirectory(Path.Combine(appData, "BelveNex", "Recorder")).FullName;
        }
    }
}
