/*
 * Base for web step view models, holding the web selector, the help manager, a dialog service and
 * the fixed list of browser types that WebSessionContentViewModel intersects with Selenium's
 * supported browsers.
 */
namespace BelveNex.Recorder.Core.ViewModels.Web;

using CommonServiceLocator;
using Constructs;
using GUIContext;
using Helpers;
using Helpers.UI;
using Plugins.Dissection.Shelob;
using System;
using Tasks;
using Utilities.v11;

public abstract class WebViewModel : StepViewModelBase
{
	#region Private Fields

	protected readonly IWebSelector WebSelector;
	protected readonly IHelpManager HelpManager;
	internal static readonly BrowserType[] SupportedBrowserTypes = {BrowserType.InternetExplorer,
		BrowserType.Chrome, BrowserType.Firefox};
	/// <summary>
	/// Resolved during field initialisation, before the constructor body runs, so the service
	/// locator must already be configured when any subclass is created.
	/// </summary>
	protected readonly IDialogService DialogService = ServiceLocator.Current.GetInstance<IDialogService>();

	#endregion
	protected WebViewModel(IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator,
		IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
		: base(pluginCoordinator, messenger, exceptionManager)
	{
		// Both dependencies are required; a null either way throws before the view model can be
		// used.
		WebSelector = webSelector ?? throw new ArgumentNullException(nameof(webSelector));
		HelpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
	}

}
