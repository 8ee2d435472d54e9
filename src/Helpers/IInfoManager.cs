namespace BelveNex.Recorder.Core.Helpers
{
	/// <summary>
	/// Gives the recorder its host context and file locations.
	/// </summary>
	public interface IInfoManager
	{
		/// <summary>
		/// true if the Belvenex Recorder or Belvenex Task Runner is being invoked from the BPA
		/// </summary>
		bool IsBPA { get; }

		/// <summary>
		/// Gets the recorder config xml filename.
		/// </summary>
		string RecorderConfigFileName { get; }

		/// <summary>
		/// Gets the user's temporary folder path for the application.
		/// </summary>
		string GetUsersTempPath();

		/// <summary>
		/// Gets the user's local application data folder for recorder preferences.
		/// </summary>
		string GetDefaultRecorderUserPrefsPath();
	}
}
