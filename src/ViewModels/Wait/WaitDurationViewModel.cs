namespace BelveNex.Recorder.Core.ViewModels.Wait;

using Constructs;
using GUIContext;
using Helpers;
using Plugins.Core.Binders.Wait;
using Plugins.Core;
using Resources.Recorder;
using System.Collections.Generic;
using System.Linq;
using Utilities.v11;

public class WaitDurationViewModel : StepContentViewModelBase
{
	#region Private Fields

	private DelayUnitMeasure measure = DelayUnitMeasure.Seconds;
	private string delayUnits;
	private bool m_AreDelayUnitsInvalid = false;

	#endregion

	#region Constructors

	public WaitDurationViewModel(IRecorderPluginCoordinator pluginCoordinator,
		IMessenger messenger, IHelpManager helpManager):base(pluginCoordinator, messenger, helpManager)
	{
		// A new duration step defaults to 1 in the default unit, Seconds.
		DelayUnits = 1.ToString();
	}

	#endregion

	#region Properties

	public string DelayUnits
	{
		get { return delayUnits; }
		set
		{
			delayUnits = value;
			RaisePropertyChanged("DelayUnits");
		}
	}

	public bool AreDelayUnitsInvalid
	{
		get { return m_AreDelayUnitsInvalid; }
		set { m_AreDelayUnitsInvalid = value; RaisePropertyChanged("AreDelayUnitsInvalid", false); }
	}

	public DelayUnitMeasure Measure
	{
		get { return measure; }
		set
		{
			measure = value;
			RaisePropertyChanged("Measure");
		}
	}

	#endregion

	#region Methods

	internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
	{
		List<(AmlParam, IDataBinder)> results = new List<(AmlParam, IDataBinder)>();
		//create the new activity info
		//this is the "model" of the item
		ActivityInfo activityInfo = PluginCoordinator.WaitForDurationActivityInfo;
		//only used in binders that need the path to expand local variables, etc.
		ContextStub contextStub = new ContextStub();
		//create an AmlParam that we can use to track key/value pairs
		//this holds data about the current step that we can load the next time someone edits it
		AmlParam aml = AmPluginComponent.CreateParam(activityInfo);

		//get/create session persisting actions 
		contextStub.Info = activityInfo;
		WaitTimeBinder? waitTimeBinder = m_IncomingBinders.Keys
			.FirstOrDefault(b => b is WaitTimeBinder) as WaitTimeBinder;
		// Runtime markup always uses a fresh binder; an existing step reuses its loaded binder and
		// param.
		if (isRuntimeAml==true || waitTimeBinder == null)
		{
			waitTimeBinder = (WaitTimeBinder)CreateBinder(activityInfo);
		}
		else
		{
			aml = m_IncomingBinders[waitTimeBinder].StepParam;
			// The stored MEASURE key is removed before saving so the new measure takes its place.
			if (aml.Markup.Contains("MEASURE"))
				aml.Unset("MEASURE");
		}
		waitTimeBinder.DelayMeasure = Measure;
		waitTimeBinder.DelayUnits = DelayUnits;

		//get all the key/value pairs that should be in the aml result and add them to the aml object
		waitTimeBinder.Save(aml, contextStub);

		results.Add((aml, waitTimeBinder));
		return results;

	}

	internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
	{
		// Only the first original step is read; any other binder type leaves the defaults in
		// place.
		if (m_OriginalSteps.Count > 0) // should only be one
		{
			ContextStub contextStub = new ContextStub();
			AmlParam param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
			var activityInfo = pluginCoordinator.GetActivityInfo(param);
			contextStub.Info = activityInfo;
			var binder = CreateBinder(activityInfo);
			// load ExecutableStep list
			if (binder is WaitTimeBinder waitTimeBinder)
			{
				param.Activity = activityInfo;
				param.ApplyActivityConstraints();
				waitTimeBinder.Load(param, contextStub);

				m_IncomingBinders.Add(waitTimeBinder,
					new TaskStepInfoConstruct
					{
						StepParam = param,
						VersionID = m_OriginalSteps[0].VersionId,
						Enabled = !m_OriginalSteps[0].IsDisabled
					});

				// The UI is filled only after the binder has been registered, so a later build
				// finds and reuses it.
				Measure = waitTimeBinder.DelayMeasure;
				DelayUnits = waitTimeBinder.DelayUnits;
			}
		}
	}

	internal override bool Validate()
	{
		// The errors are rebuilt on every call; only a blank delay is rejected, and non-numeric
		// text still passes here.
		AreDelayUnitsInvalid = false;
		ValidationErrors.Clear();

		AreDelayUnitsInvalid = string.IsNullOrWhiteSpace(DelayUnits);
		if (AreDelayUnitsInvalid)
		{
			ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifyDelay);
		}
		return !AreDelayUnitsInvalid;
	}

	#endregion
}
