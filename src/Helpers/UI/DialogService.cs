/*
 * Shows the recorder's message boxes and modal windows, each owned by the application's main
 * window when one exists. OnUIThread runs an action at once when there is no dispatcher or the
 * caller already owns it, and otherwise hands it to the UI thread. Only some members go through
 * it; the rest touch WPF objects directly and rely on being called on the UI thread. ShowDialog
 * sets owner, placement and sizing before it opens any window modally.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using BelveNex.ExpressionBuilder;
using BelveNex.Plugins.Dissection.Shelob;
using BelveNex.Recorder.Core.Messages;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.Views;
using BelveNex.Recorder.Core.Views.Dialogs;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using R = BelveNex.Resources.Recorder.Recorder.R;

namespace BelveNex.Recorder.Core.Helpers.UI
{
	/// <summary>
	/// Shows the recorder's dialogs and windows. View models reach WPF only through this service,
	/// and calls from worker threads are carried over to the UI thread.
	/// </summary>
	public class DialogService : IDialogService
	{
		private readonly IHelpManager m_HelpManager;
		private readonly IMessenger m_Messenger;

		public DialogService(IHelpManager helpManager, IMessenger messenger)
		{
			m_HelpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
			m_Messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
		}

		private static Window MainWindow => Application.Current?.MainWindow;

		private static void OnUIThread(Action action)
		{
			var dispatcher = Application.Current?.Dispatcher;
			// Invoke is synchronous, so a worker thread waits here until the UI thread has run the
			// action, and an exception thrown by the action reaches that caller.
			if (dispatcher == null || dispatcher.CheckAccess())
				action();
			else
				dispatcher.Invoke(action);
		}

		private static bool? ShowDialog(Window window, Window owner)
		{
			window.Owner = owner;
			window.WindowStartupLocation = window.Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
			window.SizeToContent = SizeToContent.WidthAndHeight;
			// This returns true only when the window's DialogResult was set to true; closing the
			// window any other way gives false.
			return window.ShowDialog();
		}

		/// <summary>
		/// The edited expression, or null when the builder is cancelled. In test mode no window is
		/// shown and the expression comes back as it was.
		/// </summary>
		public string LaunchExpressionBuilder(IExpressionBuilderProvider provider, string incomingExpression, bool isTestMode = false)
		{
			if (isTestMode)
				return incomingExpression;

			var viewModel = new ExpressionBuilderViewModel(provider, incomingExpression);
			var window = new PresentationWindow(new ExpressionBuilderView { DataContext = viewModel });
			// The view model is read only on a true result, so text typed before a cancel is
			// dropped and the caller gets null.
			return ShowDialog(window, MainWindow) == true ? viewModel.Expression : null;
		}

		public string LaunchSaveFileDialog()
		{
			var dialog = new SaveFileDialog { Filter = R.TaskFileFilter, AddExtension = true };
			return dialog.ShowDialog(MainWindow) == true ? dialog.FileName : null;
		}

		/// <summary>
		/// Asks whether to save before closing: (save, cancel the close).
		/// </summary>
		public (bool dialogResult, bool saveResult) LaunchCloseConfirmationDialog()
		{
			var answer = MessageBox.Show(MainWindow, R.SaveChangesQuestion, R.RecorderCaption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
			// Yes gives (true, false), No gives (false, false) and Cancel gives (false, true);
			// closing a YesNoCancel box with Escape or its close button counts as Cancel.
			return (answer == MessageBoxResult.Yes, answer == MessageBoxResult.Cancel);
		}

		public void Close(ICloseable window)
		{
			window.Close();
		}

		public bool StopRunConfirmationDialog()
		{
			return MessageBox.Show(MainWindow, R.StopRunQuestion, R.RecorderCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
		}

		public void LaunchHelpFile()
		{
			m_HelpManager.OpenTopic(HelpTopics.RecorderWorkspace);
		}

		public void SetBusyState(bool busy)
		{
			// Mouse.OverrideCursor applies to the whole application; null hands the cursor back to
			// each element's own setting.
			OnUIThread(() => Mouse.OverrideCursor = busy ? Cursors.Wait : null);
		}

		public void InValidateCommandQueryOnUIThread()
		{
			OnUIThread(CommandManager.InvalidateRequerySuggested);
		}

		public void LaunchUnableToSaveDialog()
		{
			MessageBox.Show(MainWindow, R.UnableToSave, R.RecorderCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
		}

		public void SetWindowVisibility(bool show)
		{
			OnUIThread(() =>
			{
				if (show)
				{
					MainWindow?.Show();
					MainWindow?.Activate();
				}
				else
				{
					MainWindow?.Hide();
				}
			});
		}

		public void LaunchShowableError()
		{
			OnUIThread(() => MessageBox.Show(MainWindow, R.ShowableError, R.Error, MessageBoxButton.OK, MessageBoxImage.Error));
		}

		public void ShowDeveloperTestDialog(string message)
		{
			MessageBox.Show(MainWindow, message, R.RecorderCaption);
		}

		/// <summary>
		/// Asks for a new web session: (closed without opening, name, browser, start URL).
		/// </summary>
		public (bool response, string sessionName, BrowserType browser, string proxyUrl) LaunchOpenWebSessionDialog(string sessionName, IEnumerable<BrowserType> browserTypes)
		{
			var view = new OpenWebSessionView(sessionName, browserTypes);
			var opened = ShowDialog(new PresentationWindow(view), MainWindow) == true;
			// The first item is true when the dialog did not return true, so callers read true as
			// a cancel; the other three items are read from the view even then.
			return (!opened, view.WebSessionName, view.SelectedBrowser, view.Url);
		}

		public void StartWebSelectionOnUiThread(WorkspaceViewModel workspace)
		{
			// The command runs on the UI thread while a worker thread that called this waits for
			// it.
			OnUIThread(() => workspace.InteractWebCommand.Execute(null));
		}

		/// <summary>
		/// Shows the welcome screen; choosing "don't show again" sends TurnOffWelcomeScreen.
		/// </summary>
		public bool LaunchWelcomeScreen(Window owner)
		{
			var view = new WelcomeView();
			var result = ShowDialog(new PresentationWindow(view) { Title = R.RecorderWelcomeScreen }, owner) == true;
			// This is checked whatever the dialog returned, so the choice not to show the screen
			// again is sent even when the dialog closes without a true result.
			if (view.DontShowAgain)
				m_Messenger.Send(new TurnOffWelcomeScreen());
			return result;
		}
	}
}
