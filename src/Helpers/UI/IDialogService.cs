/*
 * Declares the dialogs and window actions that the core calls through an interface. Results come
 * back as plain values or tuples, and a WPF Window appears only as the welcome screen's owner.
 */
using BelveNex.ExpressionBuilder;
using BelveNex.Plugins.Dissection.Shelob;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.Web;
using System.Collections.Generic;
using System.Windows;

namespace BelveNex.Recorder.Core.Helpers.UI
{
	public interface IDialogService
	{
		/// <summary>
		/// Takes a provider and an incoming expression and returns a string; test mode stays off
		/// unless the caller asks for it.
		/// </summary>
		string LaunchExpressionBuilder( IExpressionBuilderProvider provider, string incomingExpression, bool isTestMode = false );

		string LaunchSaveFileDialog();

		(bool dialogResult, bool saveResult) LaunchCloseConfirmationDialog();

		void Close( ICloseable window );

		bool StopRunConfirmationDialog();

		void LaunchHelpFile();

		void SetBusyState( bool busy );

		void InValidateCommandQueryOnUIThread();

		void LaunchUnableToSaveDialog();

		void SetWindowVisibility( bool show );

		void LaunchShowableError();

		void ShowDeveloperTestDialog( string message );

		(bool response, string sessionName, BrowserType browser, string proxyUrl) LaunchOpenWebSessionDialog( string sessionName, IEnumerable<BrowserType> browserTypes );

		void StartWebSelectionOnUiThread( WorkspaceViewModel workspace );

		bool LaunchWelcomeScreen( Window owner );
	}
}
