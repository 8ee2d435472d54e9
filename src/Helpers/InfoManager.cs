/*
 * Implements IInfoManager by forwarding the flag, the temp path and the default preferences path
 * to the static v11 InfoManager, and supplies a fixed preferences file name.
 */
using BelveNex.Recorder.Core.Helpers;

namespace BelveNex.Recorder.Core.Helpers
{
    public class InfoManager : IInfoManager
    {
        #region IInfoManager Members

        public bool IsBPA { get { return BelveNex.Utilities.v11.InfoManager.IsBPA; } }

        public string GetUsersTempPath()
        {
            return BelveNex.Utilities.v11.InfoManager.GetUsersTempPath();
        }

        #endregion


        public string RecorderConfigFileName
        {
            get { return "Recorder Preferences.xml"; }
        }

        public string GetDefaultRecorderUserPrefsPath() => BelveNex.Utilities.v11.InfoManager.GetDefaultRecorderUserPrefsPath();
    }
}
