/*
 * Picks a fixed set of activity types out of those registered by the loaded plugins. Each match is
 * exposed through its own property, and most are also added to category lists: control
 * interaction, position, keyboard, wait, two web lists and run. InitializeActionModels lets the
 * base class run first. It then walks every ActionInfo in ActionTypeMap and each of its ordered
 * activities, comparing the runtime full type name against hard-coded strings. The class also
 * carries run state that ResetRuntime partly resets: two variable-name lists, an
 * expression-builder XML string and a single-step flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BelveNex.Plugins;
using BelveNex.Tasks;

using Microsoft.WindowsAPICodePack.Dialogs;
using BelveNex.Recorder.Core.Helpers.UI;
using CommonServiceLocator;





namespace BelveNex.Recorder.Core.Helpers
{
	class RecorderPluginCoordinator : PluginCoordinator, IRecorderPluginCoordinator
	{
		#region Properties
		/// <summary>
		/// Each of these holds the match found by InitializeActionModels, or stays null when no
		/// loaded plugin provides that type. If the same type appears under several ActionInfo
		/// entries, the last one visited wins.
		/// </summary>
		public ActivityInfo CreateVariableActivityInfo { get; set; }
		public ActivityInfo InteractivityMoveMouseActivityInfo { get; set; }
		public ActivityInfo InteractivityGetTextActivityInfo { get; set; }
		public ActivityInfo InteractivitySetTextActivityInfo { get; set; }
		public ActivityInfo InteractivityFocusActivityInfo { get; set; }
		public ActivityInfo InteractivityCheckActivityInfo { get; set; }
		public ActivityInfo InteractivityPressActivityInfo { get; set; }
		public ActivityInfo InteractivityGetItemsActivityInfo { get; set; }
		public ActivityInfo InteractivitySelectItemActivityInfo { get; set; }
		public ActivityInfo InteractivitySelectListItemActivityInfo { get; set; }
		public ActivityInfo InteractivityGetSelectedTreeItemActivityInfo { get; set; }
		public ActivityInfo InteractivityGetSelectedListItemActivityInfo { get; set; }
		//Web Activity Info
		public ActivityInfo WebAttachSessionActivityInfo { get; set; }
        public ActivityInfo WebOpenSessionActivityInfo { get; set; }
        public ActivityInfo WebCloseSessionActivityInfo { get; set; }
        public ActivityInfo WebGetValueActivityInfo { get; set; }
        public ActivityInfo WebSetValueActivityInfo { get; set; }
        public ActivityInfo WebExtractTableActivityInfo { get; set; }
        public ActivityInfo WebSelectItemActivityInfo { get; set; }
        public ActivityInfo WebBackNavigationActivityInfo { get; set; }
        public ActivityInfo WebForwardNavigationActivityInfo { get; set; }
        public ActivityInfo WebClickActivityInfo { get; set; }
        public ActivityInfo WebRefreshActivityInfo { get; set; }
        public ActivityInfo WebNavigateUrlActivityInfo { get; set; }
        public ActivityInfo WebGetUrlActivityInfo { get; set; }
        public ActivityInfo WebNewTabActivityInfo { get; set; }
        public ActivityInfo WebSwitchTabActivityInfo { get; set; }
        public ActivityInfo WebCheckboxActivityInfo { get; set; }
        public ActivityInfo InputClickMouseActivityInfo { get; set; }
		public ActivityInfo InputMoveMouseActivityInfo { get; set; }
		public ActivityInfo KeyboardInputActivityInfo { get; set; }
		public ActivityInfo HoldKeyActivityInfo { get; set; }
		public ActivityInfo ReleaseKeyActivityInfo { get; set; }
		public ActivityInfo WindowFocusActivityInfo { get; set; }
		public ActivityInfo WaitForDurationActivityInfo { get; set; }
		public ActivityInfo WaitForWindowActivityInfo { get; set; }
		public ActivityInfo RunActivityInfo { get; set; }
		/// <summary>
		/// Category lists are filled only by InitializeActionModels and are never cleared there, so
		/// a second run appends every match again. Their order follows the order in which the scan
		/// visits activities.
		/// </summary>
		public List<ActivityInfo> RunList { get; } = new List<ActivityInfo>();
		public List<ActivityInfo> WebList { get; } = new List<ActivityInfo>();
		public List<ActivityInfo> WebDocumentList { get; } = new List<ActivityInfo>();
		/// <summary>
		/// Backing fields for the read-only list properties below. The properties return these same
		/// instances, so callers can change the contents but not replace the lists.
		/// </summary>
		private readonly List<ActivityInfo> m_ControlInteractList = new List<ActivityInfo>();
		private readonly List<ActivityInfo> m_ImageList = new List<ActivityInfo>();
		private readonly List<ActivityInfo> m_KeyboardList = new List<ActivityInfo>();
		private readonly List<ActivityInfo> m_PositionList = new List<ActivityInfo>();
		private readonly List<ActivityInfo> m_WaitList = new List<ActivityInfo>();
        public List<ActivityInfo> ControlInteractList { get { return m_ControlInteractList; } }
		public List<ActivityInfo> ImageList { get { return m_ImageList; } }
		public List<ActivityInfo> KeyboardList { get { return m_KeyboardList; } }
		public List<ActivityInfo> PositionList { get { return m_PositionList; } }
		public List<ActivityInfo> WaitList { get { return m_WaitList; } }
		/// <summary>
		/// Set only through ResetRuntime.
		/// </summary>
		public bool IsSingleStepRun { get; private set; }
		/// <summary>
		/// Both lists are created in the constructor, so neither is null. ResetRuntime clears
		/// VariableList but leaves AMTBVariableList untouched.
		/// </summary>
		public List<string> VariableList { get; private set; }
		public List<string> AMTBVariableList { get; private set; }
		public string ExpressionBuilderXMLfromAMTB { get; set; }
		#endregion

		#region Constructor
		public RecorderPluginCoordinator()
		{
			VariableList = new List<string>();
			AMTBVariableList = new List<string>();
		}
		#endregion

		
		#region Methods
		/// <summary>
		/// Prepares for a new run by emptying VariableList and recording whether the run is
		/// single-step. AMTBVariableList, ExpressionBuilderXMLfromAMTB and the activity lookups are
		/// left as they are.
		/// </summary>
		public void ResetRuntime(bool setFlagtoSingleStep)
		{
			// Clear out the variables
			VariableList.Clear();

			// Users with new BelveNex versions *could* edit existing scripts (not the default one)
			// and in which case we cannot assure that the variables created by the new version
			// is available and the scripts will likely break.
            IsSingleStepRun = setFlagtoSingleStep;
		}
		#endregion

		#region Overrides
		#region Plugin Handling
		/// <summary>
		/// Initializes the action models.
		/// </summary>
		protected override void InitializeActionModels()
		{
			// The base implementation runs first; the scan below then reads ActionTypeMap.
			base.InitializeActionModels();

			// Must include all targeted plugins here for spys to function properly
			foreach (ActionInfo ai in ActionTypeMap.Values)
			{
				// For item in App
				// - Plugins (i.e. Core/System etc) >
				// - Categories (i.e. Exceptions/Faults etc) >
				// - Activity List ( i.e. Run activity, Call Belvenex Task activity etc]

				foreach (ActivityInfo oa in ai.GetOrderedActivities())
				{
					// Get the full name of the type to compare
					string typename = oa.GetType().FullName;
					// Matching is an exact, case-sensitive comparison of the full type name. A
					// renamed or moved activity type matches no branch, its property stays
					// unassigned, and it is simply skipped.
					if (String.Equals(typename, "BelveNex.Plugins.Core.Activities.Variable.CreateVariableActivity"))
					{
						// Create-variable is kept only as a property and joins no list.
						CreateVariableActivityInfo = oa;
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamMoveMouseToObjectActivity"))
					{
						// The Interactivity activities each fill their own property and are all
						// added to the control-interaction list.
						InteractivityMoveMouseActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamGetTextActivity"))
					{
						InteractivityGetTextActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamSetTextActivity"))
					{
						InteractivitySetTextActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}

					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamFocusActivity"))
					{
						InteractivityFocusActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamCheckActivity"))
					{
						InteractivityCheckActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamPressActivity"))
					{
						InteractivityPressActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamGetItemsActivity"))
					{
						InteractivityGetItemsActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamSelectActivity"))
					{
						InteractivitySelectItemActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamSetSelectedListItemActivity"))
					{
						InteractivitySelectListItemActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamGetSelectedTreeItemActivity"))
					{
						InteractivityGetSelectedTreeItemActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Interactivity.BamGetSelectedListItemActivity"))
					{
						InteractivityGetSelectedListItemActivityInfo = oa;
						m_ControlInteractList.Add(oa);
					}

					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Input.ClickMouseActivity"))
					{
						// Click-mouse fills only its property; the move-mouse activity below is
						// the only type that goes to PositionList.
						InputClickMouseActivityInfo = oa;
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Input.MoveMouseActivity"))
					{
						InputMoveMouseActivityInfo = oa;
						m_PositionList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Input.SendKeystrokesActivity"))
					{
						// Send-keystrokes, hold-key and release-key are the three types that go to
						// KeyboardList.
						KeyboardInputActivityInfo = oa;
						m_KeyboardList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Input.HoldKeyActivity"))
					{
						HoldKeyActivityInfo = oa;
						m_KeyboardList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Input.ReleaseKeyActivity"))
					{
						ReleaseKeyActivityInfo = oa;
						m_KeyboardList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Window.BamFocusActivity"))
					{
						// This BamFocusActivity is in the Window namespace and is distinct from
						// the Interactivity one above; it joins no list.
						WindowFocusActivityInfo = oa;
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Core.Activities.Wait.WaitTimeActivity"))
					{
						// The time wait and the window wait are the two types that go to WaitList.
						WaitForDurationActivityInfo = oa;
						m_WaitList.Add(oa);
					}
					else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.Window.BamWaitActivity"))
					{
						WaitForWindowActivityInfo = oa;
						m_WaitList.Add(oa);
					}
                    //Adding Web Activities
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.AttachActivity"))
                    {
                        // Attach fills only its property and is not added to either web list.
                        WebAttachSessionActivityInfo = oa;
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.OpenActivity"))
                    {
                        // Open, Close, Back, Forward, Refresh, GetUrl, Navigate, NewTab and
                        // SwitchTab go to WebList.
                        WebOpenSessionActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.CloseActivity"))
                    {
                        WebCloseSessionActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.GetActivity"))
                    { 
                        // Get, Set, ExtractTable, SelectListItem, Trigger and Check go to
                        // WebDocumentList instead of WebList.
                        WebGetValueActivityInfo = oa;
                        WebDocumentList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.SetActivity"))
                    {
                        WebSetValueActivityInfo = oa;
                        WebDocumentList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.ExtractTableActivity"))
                    {
                        WebExtractTableActivityInfo = oa;
                        WebDocumentList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.SelectListItemActivity"))
                    {
                        WebSelectItemActivityInfo = oa;
                        WebDocumentList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.BackActivity"))
                    {
                        WebBackNavigationActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.ForwardActivity"))
                    {
                        WebForwardNavigationActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.TriggerActivity"))
                    {
                        // The Trigger activity is stored as the click activity.
                        WebClickActivityInfo = oa;
                        WebDocumentList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.RefreshActivity"))
                    {
                        WebRefreshActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.GetUrlActivity"))
                    {
                        WebGetUrlActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.NavigateActivity"))
                    {
                        WebNavigateUrlActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.NewTabActivity"))
                    {
                        WebNewTabActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.SwitchTabActivity"))
                    {
                        WebSwitchTabActivityInfo = oa;
                        WebList.Add(oa);
                    }
                    else if (String.Equals(typename, "BelveNex.Plugins.Dissection.Activities.BrowserSelenium.CheckActivity"))
                    {
                        WebCheckboxActivityInfo = oa;
                        WebDocumentList.Add(oa);
                    }
                    //Adding Run Activity
                    else if (String.Equals(typename, "BelveNex.Plugins.SystemPlugin.Activities.Run.RunActivity"))
                    {
                        // RunList receives only this type, once for each matching activity found.
                        RunActivityInfo = oa;
                        RunList.Add(oa);
                    }

                }
			}
		}
		#endregion
		#endregion
	}
}
