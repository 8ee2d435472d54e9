/*
 * Drives a wait step editor with two choices, Duration and Window, and swaps in a matching content
 * view model whenever the choice changes. The first constructor starts on Duration. The second
 * reads an existing step's AML, picks the choice from the BinderType on the ActivityAttribute of
 * the resolved activity info, then imports the step's executable steps into the content context
 * that choice created. _helpManager must be assigned before SelectedAction, because the setter
 * passes it to each new content view model.
 */
namespace BelveNex.Recorder.Core.ViewModels.Wait;

using Helpers;
using Plugins.Core.Binders.Wait;
using System;
using System.Collections.Generic;
using System.Linq;
using Tasks;
using Utilities.v11;

public class WaitViewModel : StepViewModelBase
{
	#region Fields

	private readonly IHelpManager _helpManager;
	private WaitAction m_SelectedAction;
	private readonly List<WaitAction> m_Actions = new ();

	#endregion
	public WaitViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger,
		IExceptionManager exceptionManager, IHelpManager helpManager)
		: base(pluginCoordinator, messenger, exceptionManager)
	{
		_helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
		m_Actions.Add(WaitAction.Duration);
		m_Actions.Add(WaitAction.Window);
		// Assigning through the property rather than the field is what builds the initial
		// WaitDurationViewModel as ContentContext.
		SelectedAction = WaitAction.Duration;
	}

	public WaitViewModel(AmlParam aml, List<ExecutableStep> taskSteps,
		IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger,
		IExceptionManager exceptionManager, IHelpManager helpManager)
		: base(pluginCoordinator, messenger, exceptionManager)
	{
		_helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
		m_Actions.Add(WaitAction.Duration);
		m_Actions.Add(WaitAction.Window);
		ActivityInfo activityInfo = PluginCoordinator.GetActivityInfo(aml);
		// The attribute is read from the runtime type of the activity info object, and only the
		// first match is used.
		ActivityAttribute? activity=(ActivityAttribute?) activityInfo.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();
		if (activity.BinderType == typeof(WaitTimeBinder))
		{
			SelectedAction = WaitAction.Duration;
		}
		else if (activity.BinderType == typeof(Plugins.Dissection.Binders.Window.BamWaitBinder))
		{
			SelectedAction = WaitAction.Window;
		}
		// Runs after SelectedAction is set so the steps land in the content view model built for
		// that choice.
		ContentContext.ImportTaskSteps(taskSteps, PluginCoordinator);
	}

	#region Properties

	public List<WaitAction> Actions => m_Actions;

	public WaitAction SelectedAction
	{
		get => m_SelectedAction;
		set
		{
			m_SelectedAction = value;
			// Every assignment builds a fresh content view model, even when the same action is
			// picked again, so edits held by the previous one are dropped.
			switch (m_SelectedAction)
			{
				case WaitAction.Duration:
					ContentContext=new WaitDurationViewModel(PluginCoordinator, MessengerInstance,
						_helpManager);
					break;
				case WaitAction.Window:
					WaitWindowViewModel window=new WaitWindowViewModel(PluginCoordinator, MessengerInstance,
						_helpManager);
					// InitDropdown runs before the instance becomes ContentContext, so its setup
					// is done when observers see the new context.
					window.InitDropdown();
					ContentContext = window;
					break;
				// Any other action value leaves no content view model at all.
				default:
					ContentContext = null;
					break;
			}
			RaisePropertyChanged("SelectedAction");
		}
	}

	#endregion
}
