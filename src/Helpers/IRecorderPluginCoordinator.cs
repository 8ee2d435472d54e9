/*
 * Extends the plugin coordinator with recorder state. It has one settable ActivityInfo per
 * activity kind and read-only ActivityInfo lists that group activities by category. It also holds
 * two lists of variable names and an expression builder XML string. A single-step flag can be read
 * through IsSingleStepRun, and ResetRuntime takes a bool of its own.
 */
using System.Collections.Generic;
using BelveNex.Tasks;
using BelveNex.Plugins;

namespace BelveNex.Recorder.Core.Helpers
{
	public interface IRecorderPluginCoordinator : IPluginCoordinator
	{
		/// <summary>
		/// Read-only here: this interface gives no setter, and ResetRuntime is the only member that
		/// takes a matching bool.
		/// </summary>
		bool IsSingleStepRun { get; }
		void ResetRuntime( bool setFlagtoSingleStep );
		/// <summary>
		/// Each ActivityInfo property from here on is settable, so whoever wires up plugins can
		/// assign or replace one activity descriptor per kind.
		/// </summary>
		ActivityInfo CreateVariableActivityInfo { get; set; }
		ActivityInfo InteractivityMoveMouseActivityInfo { get; set; }
		ActivityInfo InteractivityGetTextActivityInfo { get; set; }
		ActivityInfo InteractivitySetTextActivityInfo { get; set; }
		ActivityInfo InteractivityFocusActivityInfo { get; set; }
		ActivityInfo InteractivityCheckActivityInfo { get; set; }
		ActivityInfo InteractivityPressActivityInfo { get; set; }
		ActivityInfo InteractivityGetItemsActivityInfo { get; set; }
		ActivityInfo InteractivitySelectItemActivityInfo { get; set; }
		ActivityInfo InputClickMouseActivityInfo { get; set; }
		ActivityInfo InputMoveMouseActivityInfo { get; set; }
		ActivityInfo WindowFocusActivityInfo { get; set; }
		ActivityInfo WaitForDurationActivityInfo { get; set; }
		ActivityInfo WaitForWindowActivityInfo { get; set; }
		ActivityInfo KeyboardInputActivityInfo { get; set; }
		ActivityInfo HoldKeyActivityInfo { get; set; }
		ActivityInfo ReleaseKeyActivityInfo { get; set; }
		ActivityInfo RunActivityInfo { get; set; }
		/// <summary>
		/// These are two separate read-only lists of variable names. Callers can change their
		/// contents but cannot replace the list objects.
		/// </summary>
		List<string> VariableList { get; }
		List<string> AMTBVariableList { get; }
		/// <summary>
		/// This is a plain settable string, so any holder of the coordinator can overwrite the
		/// expression builder XML it carries.
		/// </summary>
		string ExpressionBuilderXMLfromAMTB { get; set; }
		/// <summary>
		/// Read-only category lists of ActivityInfo. As with the variable lists, their contents can
		/// change, but the lists cannot be swapped through this interface.
		/// </summary>
		List<ActivityInfo> ControlInteractList { get; }
		List<ActivityInfo> ImageList { get; }
		List<ActivityInfo> KeyboardList { get; }
		List<ActivityInfo> PositionList { get; }
		List<ActivityInfo> WaitList { get; }
		List<ActivityInfo> WebList { get; }
		List<ActivityInfo> WebDocumentList { get; }
		List<ActivityInfo> RunList { get; }
		/// <summary>
		/// More settable ActivityInfo slots, for list and tree selection and for web session,
		/// navigation, tab and element actions.
		/// </summary>
		ActivityInfo InteractivitySelectListItemActivityInfo { get; set; }
		ActivityInfo InteractivityGetSelectedTreeItemActivityInfo { get; set; }
		ActivityInfo InteractivityGetSelectedListItemActivityInfo { get; set; }
		ActivityInfo WebOpenSessionActivityInfo { get; set; }
		ActivityInfo WebCloseSessionActivityInfo { get; set; }
		ActivityInfo WebGetValueActivityInfo { get; set; }
		ActivityInfo WebSetValueActivityInfo { get; set; }
		ActivityInfo WebExtractTableActivityInfo { get; set; }
		ActivityInfo WebSelectItemActivityInfo { get; set; }
		ActivityInfo WebBackNavigationActivityInfo { get; set; }
		ActivityInfo WebForwardNavigationActivityInfo { get; set; }
		ActivityInfo WebClickActivityInfo { get; set; }
		ActivityInfo WebRefreshActivityInfo { get; set; }
		ActivityInfo WebNavigateUrlActivityInfo { get; set; }
		ActivityInfo WebGetUrlActivityInfo { get; set; }
		ActivityInfo WebNewTabActivityInfo { get; set; }
		ActivityInfo WebSwitchTabActivityInfo { get; set; }
		ActivityInfo WebCheckboxActivityInfo { get; set; }
		ActivityInfo WebAttachSessionActivityInfo { get; set; }
	}
}
