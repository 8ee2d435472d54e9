/*
 * Base for web content view models that belong to a named browser session and expose it to an
 * IWebSelector through IWebSession. The session name has two write paths: WebSessionName ignores
 * null or empty values and asks the selector to rename sessions from the old name, while
 * SessionName stores without renaming. GetStartingSessionTagCollection gives subclasses leading
 * tags for single-step runtime builds, either an attach tag for a browser the selector already
 * knows or the selector's open-session tag.
 */
namespace BelveNex.Recorder.Core.ViewModels.Web;

using Constructs;
using Extensions;
using GUIContext;
using Helpers;
using Plugins.Dissection.Binders.BrowserSelenium;
using Plugins.Dissection.Shelob;
using Plugins.Dissection.Shelob.Adapters.Selenium;
using Resources.Recorder;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.v11;

public abstract class WebSessionContentViewModel : StepContentViewModelBase, IWebSession
{
	#region Fields

	/// <summary>
	/// Browsers on Selenium's supported list that also appear in
	/// WebViewModel.SupportedBrowserTypes, in Selenium's order; recomputed on every read.
	/// </summary>
	internal static IEnumerable<BrowserType> SupportedBrowserList => SeleniumAdapter.SeleniumSupportedBrowsers
		.Where(x => WebViewModel.SupportedBrowserTypes.Any(b => b == x))
		.ToList();
	protected readonly IWebSelector WebSelector;
	private string _webSessionName;

	#endregion
	#region Constructors

	protected WebSessionContentViewModel(IWebSelector webSelector,
		IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
		: base(pluginCoordinator, messenger, helpManager) =>
		WebSelector = webSelector ?? throw new ArgumentNullException(nameof(webSelector));

	#endregion
	#region Properties

	/// <summary>
	/// The marker is shown only when the selector counts more than one recorder session.
	/// </summary>
	public bool ShowSessionMarker => WebSelector.GetRecorderSessionCount() > 1;
	public string SessionMarkerText => WebSelector.GetSessionMarker(SessionId);

	public string WebSessionName
	{
		get => _webSessionName;
		// Null or empty values are ignored, so the name cannot be cleared through this property.
		set { if (!string.IsNullOrEmpty(value)) SetWebSessionName(value); }
	}

	#endregion
	#region Methods

	private void SetWebSessionName(string value, bool rename = true)
	{
		var oldValue = _webSessionName;
		_webSessionName = value;
		RaisePropertyChanged(nameof(WebSessionName));
		// No rename on the first assignment: old null, set "S1" calls nothing; a later "S2" calls
		// RenameSessions("S1", "S2").
		if (rename && !string.IsNullOrEmpty(oldValue)) WebSelector.RenameSessions(oldValue, value);
	}

	#endregion
	#region IWebSession Members

	public string SessionId => SessionName;

	public string SessionName
	{
		get => WebSessionName;
		// Stores without renaming and without the empty-value filter that WebSessionName applies.
		set => SetWebSessionName(value, false);
	}

	#endregion
	protected IEnumerable<(AmlParam Param, IDataBinder Binder)>
		GetStartingSessionTagCollection(bool isRuntimeAml)
	{
		var results = new List<(AmlParam, IDataBinder)>();
		// Only runtime builds in single-step mode need a session set up first; every other build
		// gets an empty list.
		if (isRuntimeAml == false || PluginCoordinator.IsSingleStepRun == false) return results;
		var browserInfo = WebSelector.GetBrowserInfo(SessionName);
		if (browserInfo == null)
		{
			var openSessionInfo = WebSelector.GetOpenSessionInfo(SessionName);
			// The open-session pair is added if either part is present.
			if (openSessionInfo.Param != null || openSessionInfo.Binder != null)
			{
				results.Add(openSessionInfo);
			}
		}
		else
		{
			// ReSharper disable once UnusedVariable
			var hWnd = browserInfo.WindowHandle;
			var attachAActivityInfo = PluginCoordinator.WebAttachSessionActivityInfo;
			ContextStub contextStub = new ()
			{
				Info = attachAActivityInfo
			};
			var param = AmPluginComponent.CreateParam(attachAActivityInfo);
			var attachBinder = (AttachBinder)CreateBinder(attachAActivityInfo);
			attachBinder.SessionName = WebSessionName;
			attachBinder.BrowserType = browserInfo.BrowserType;
			attachBinder.WindowHandle = browserInfo.WindowHandle.ToString();
			// Matching by window handle is enabled only when the handle's string form is not
			// blank.
			attachBinder.MatchByWindowHandle = !string.IsNullOrWhiteSpace(attachBinder.WindowHandle);
			attachBinder.Save(param, contextStub);
			results.Add((param, attachBinder));
		}
		return results;
	}
}
