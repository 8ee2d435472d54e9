/*
 * Edits a step that acts on an existing browser tab in a named web session; Switch is the only
 * action with its own handling, locating a tab by a chosen search field and a value. LoadStep
 * reads the first original step into a SwitchTabBinder, copies session name, search field and
 * value into the properties, keeps the binder with its param, and registers with the web selector.
 * BuildInputTags returns any session-start tags from the base class followed by the switch-tab tag
 * when Switch is selected. Validate requires a non-blank Value.
 */
namespace BelveNex.Recorder.Core.ViewModels.Web.Tabs;

using Constructs;
using Extensions;
using GUIContext;
using Helpers;
using Plugins.Dissection.Binders.BrowserSelenium;
using Resources.Recorder;
using System.Collections.Generic;
using System.Linq;
using Tasks;

public class WebTabViewModel : WebSessionContentViewModel
{
	#region Private Fields

	/// <summary>
	/// New steps start as a switch by title until a loaded step or the user changes them.
	/// </summary>
	private WebBrowserTabAction _selectedAction = WebBrowserTabAction.Switch;
	private WebBrowserTabSearch _searchBy = WebBrowserTabSearch.Title;
	private string _value;
	private bool _isValueInvalid;

	#endregion
	public WebTabViewModel(IWebSelector webSelector,
		IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
		: base(webSelector, pluginCoordinator, messenger, helpManager)
	{
	}

	#region Public Properties

	public WebBrowserTabAction SelectedAction
	{
		get => _selectedAction;
		set
		{
			_selectedAction = value;
			RaisePropertyChanged();
		}
	}

	public WebBrowserTabSearch SearchBy
	{
		get => _searchBy;
		set
		{
			_searchBy = value;
			RaisePropertyChanged();
		}
	}

	public string Value
	{
		get => _value;
		set
		{
			_value = value;
			RaisePropertyChanged();
		}
	}

	public bool IsValueInvalid
	{
		get => _isValueInvalid;
		set
		{
			_isValueInvalid = value;
			RaisePropertyChanged(false, nameof(IsValueInvalid));
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Builds one switch-tab tag: runtime builds use a fresh binder, edit-time builds reuse the
	/// loaded binder and its stored param, or a fresh one if nothing was loaded.
	/// </summary>
	private (AmlParam, IDataBinder) BuildSwitchTabInputTag(bool isRuntimeAml)
	{
		var switchTabActvivtyInfo = PluginCoordinator.WebSwitchTabActivityInfo;
		ContextStub contextStub = new()
		{
			Info = switchTabActvivtyInfo
		};
		var param = AmPluginComponent.CreateParam(switchTabActvivtyInfo);
		// get/create session persisting actions 
		SwitchTabBinder? switchTabBinder;
		if (isRuntimeAml)
		{
			switchTabBinder = (SwitchTabBinder)CreateBinder(switchTabActvivtyInfo);
		}
		else
		{
			switchTabBinder = m_IncomingBinders.Keys
				.FirstOrDefault(b => b is SwitchTabBinder) as SwitchTabBinder;
			if (switchTabBinder == null)
			{
				switchTabBinder = (SwitchTabBinder)CreateBinder(switchTabActvivtyInfo);
			}
			else
			{
				param = m_IncomingBinders[switchTabBinder].StepParam;
			}
		}
		switchTabBinder.SessionName = WebSessionName;
		// The view model's search choice goes through Convert before reaching the binder, and
		// LoadStep converts the binder's value back the same way.
		switchTabBinder.SearchBy = SearchBy.Convert();
		switchTabBinder.Value = Value;
		switchTabBinder.Save(param, contextStub);
		return (param, switchTabBinder);
	}

	internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
	{
		var results = GetStartingSessionTagCollection(isRuntimeAml).ToList();
		// Any action other than Switch adds no tag of its own, so the result then holds only the
		// session-start tags, if any.
		switch (SelectedAction)
		{
			case WebBrowserTabAction.Switch:
				results.Add(BuildSwitchTabInputTag((isRuntimeAml)));
				break;
		}
		return results;
	}

	internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
	{
		ContextStub contextStub = new ContextStub();
		if (m_OriginalSteps.Any())
		{
			AmlParam param;
			ActivityInfo activityInfo;
			IDataBinder binder;
			// Switch and default share one branch, so every SelectedAction value loads the step as
			// a switch-tab step.
			switch (SelectedAction)
			{
				case WebBrowserTabAction.Switch:
				default:
					param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
					activityInfo = pluginCoordinator.GetActivityInfo(param);
					contextStub.Info = activityInfo;
					binder = CreateBinder(activityInfo);
					// load ExecutableStep list
					if (binder is SwitchTabBinder switchTabBinder)
					{
						param.Activity = activityInfo;
						param.ApplyActivityConstraints();
						switchTabBinder.Load(param, contextStub);
						WebSessionName = switchTabBinder.SessionName;
						// Set explicitly so the action matches the loaded binder regardless of
						// what was selected before loading.
						SelectedAction = WebBrowserTabAction.Switch;
						SearchBy = switchTabBinder.SearchBy.Convert();
						Value = switchTabBinder.Value;
						m_IncomingBinders.Add(switchTabBinder,
							new TaskStepInfoConstruct
							{
								StepParam = param,
								VersionID = m_OriginalSteps[0].VersionId,
								Enabled = !m_OriginalSteps[0].IsDisabled
							});
					}
					break;
			}
		}
		// Runs even with no original steps, so a new step is also registered as a session.
		WebSelector.AddSession(this);
	}

	internal override bool Validate()
	{
		var validationErrors = new List<string>();
		var isValueInvalid = false;
		if (string.IsNullOrWhiteSpace(Value))
		{
			validationErrors.Add(Resources.Recorder.Recorder.R.SpecifyValue);
			isValueInvalid = true;
		}
		// Assigning only on change avoids a property change notification on every validation pass.
		if (IsValueInvalid != isValueInvalid) IsValueInvalid = isValueInvalid;
		if (ValidationErrors.IsDifferent(validationErrors))
		{
			ValidationErrors.Clear();
			validationErrors.ForEach(x => ValidationErrors.Add(x));
		}
		// The result is read back from the property, which was brought in line with the check just
		// above.
		return (IsValueInvalid == false);
	}

	#endregion
}
