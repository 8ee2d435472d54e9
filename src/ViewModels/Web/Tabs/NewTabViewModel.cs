/*
 * Edits a step that opens a new browser tab in a named web session at a given URL. LoadStep reads
 * the first original step's AML into a NewTabBinder, copies its session name and URL into the
 * bindable properties, keeps the binder with its param, and registers this view model with the web
 * selector. BuildInputTags writes those properties back through either that kept binder, reusing
 * its stored param, or a new one. Its result comes after any session-start tags from the base
 * class. Validate only requires a non-blank URL.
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

public class NewTabViewModel : WebSessionContentViewModel
{
	#region Private Fields

	private string _webTabUrl;
	private bool _isUrlInvalid;

	#endregion
	public NewTabViewModel(IWebSelector webSelector,
		IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
		: base(webSelector, pluginCoordinator, messenger, helpManager)
	{
	}

	#region Public Properties

	public string WebTabUrl
	{
		get => _webTabUrl;
		set
		{
			_webTabUrl = value;
			RaisePropertyChanged(nameof(WebTabUrl));
		}
	}

	public bool IsUrlInvalid
	{
		get => _isUrlInvalid;
		set
		{
			_isUrlInvalid = value;
			RaisePropertyChanged(nameof(IsUrlInvalid), false);
		}
	}

	#endregion

	#region Methods

	internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
	{
		// In a single-step runtime build this list may already hold an attach or open-session tag,
		// so the new-tab tag is added last.
		var results = GetStartingSessionTagCollection(isRuntimeAml).ToList();
		var newTabActivityInfo = PluginCoordinator.WebNewTabActivityInfo;
		ContextStub contextStub = new ()
		{
			Info = newTabActivityInfo
		};
		var param = AmPluginComponent.CreateParam(newTabActivityInfo);
		// get/create session persisting actions 
		NewTabBinder? newTabBinder;
		// Runtime builds always get a fresh binder; edit-time builds reuse the loaded binder and
		// its stored param, so the saved step keeps its original param object.
		if (isRuntimeAml)
		{
			newTabBinder = (NewTabBinder)CreateBinder(newTabActivityInfo);
			// FinishLoading is forced on only for fresh binders; a loaded binder keeps whatever
			// value it read from the step.
			newTabBinder.FinishLoading = true;
		}
		else
		{
			newTabBinder = m_IncomingBinders.Keys
				.FirstOrDefault(b => b is NewTabBinder) as NewTabBinder;
			if (newTabBinder == null)
			{
				newTabBinder = (NewTabBinder)CreateBinder(newTabActivityInfo);
				newTabBinder.FinishLoading = true;
			}
			else
			{
				param = m_IncomingBinders[newTabBinder].StepParam;
			}
		}
		newTabBinder.SessionName = WebSessionName;
		newTabBinder.Url = WebTabUrl;
		// write bindings to param
		newTabBinder.Save(param, contextStub);
		results.Add((param, newTabBinder));
		return results;
	}

	internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
	{
		ContextStub contextStub = new ContextStub();
		// Only the first original step is read; with none, the view model is still registered as a
		// session below.
		if (m_OriginalSteps.Any())
		{
			AmlParam param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
			var activityInfo = pluginCoordinator.GetActivityInfo(param);
			contextStub.Info = activityInfo;
			var binder = CreateBinder(activityInfo);
			// load ExecutableStep list
			if (binder is NewTabBinder newTabBinder)
			{
				param.Activity = activityInfo;
				param.ApplyActivityConstraints();
				newTabBinder.Load(param, contextStub);
				WebSessionName = newTabBinder.SessionName;
				WebTabUrl = newTabBinder.Url;
				m_IncomingBinders.Add(newTabBinder,
					new TaskStepInfoConstruct
					{
						StepParam = param,
						VersionID = m_OriginalSteps[0].VersionId,
						Enabled = !m_OriginalSteps[0].IsDisabled
					});
			}
		}
		// Runs whether or not a step was loaded, so a brand-new step also becomes a session the
		// selector knows of.
		WebSelector.AddSession(this);
	}

	internal override bool Validate()
	{
		var validationErrors = new List<string>();
		var isUrlInvalid = false;
		if (string.IsNullOrWhiteSpace(WebTabUrl))
		{
			validationErrors.Add(Resources.Recorder.Recorder.R.SpecifyUrl);
			isUrlInvalid = true;
		}
		// Assigning only on change avoids raising a property change on every validation pass.
		if (IsUrlInvalid != isUrlInvalid) IsUrlInvalid = isUrlInvalid;
		// The errors collection is rebuilt only when its contents differ, so bound views are not
		// refreshed needlessly.
		if (ValidationErrors.IsDifferent(validationErrors))
		{
			ValidationErrors.Clear();
			validationErrors.ForEach(x => ValidationErrors.Add(x));
		}
		return (IsUrlInvalid == false);
	}

	#endregion
}
