using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.Helpers.UI;
using BelveNex.Recorder.Core.Messages;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.Views;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Messaging;

namespace BelveNex.Recorder.Core
{
    /// <summary>
    /// The start: the task builder passes the task file, its window handle, the variables and
    /// expression-builder hand-off files and the licence file, each optional and in that order.
    /// </summary>
    public partial class App : Application
    {
        private bool m_CloseRequested;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string Argument(int index) => e.Args.Length > index ? e.Args[index] : null;

            // The locator registers every service; the view's Binder takes the workspace from it.
            new ViewModelLocator();
            var view = new WorkspaceView();
            var workspace = view.Binder;
            workspace.RecorderConstruct = new RecorderConstruct { FileName = Argument(0), AMTBHandle = Argument(1) };
            workspace.LoadExecutionLicense(Argument(4));
            workspace.LoadVariablesAndExpressionBuilderData(Argument(2), Argument(3));
            workspace.LoadFileData();

            var messenger = ServiceLocator.Current.GetInstance<IMessenger>();
            MainWindow = new Window { Content = view, SizeToContent = SizeToContent.Width, Height = 600, Title = BelveNex.Resources.Recorder.Recorder.R.RecorderCaption };
            MainWindow.KeyDown += (sender, args) => messenger.Send(new KeyDownMessage { KeyArgs = args });
            MainWindow.Closing += MainWindow_Closing;
            messenger.Register<CloseMessage>(this, msg =>
            {
                m_CloseRequested = true;
                MainWindow.Close();
            });
            messenger.Register<TurnOffWelcomeScreen>(this, msg => SaveWelcomeScreenShown(false));
            MainWindow.Show();

            if (IsWelcomeScreenShown())
            {
                ServiceLocator.Current.GetInstance<IDialogService>().LaunchWelcomeScreen(MainWindow);
            }
        }

        /// <summary>
        /// Closing asks the workspace to save first, unless the workspace itself asked to close
        /// after saving; the workspace can cancel the close, and a close that goes ahead signals
        /// the task builder.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (m_CloseRequested)
                return;

            var message = new SaveFileMessage { ShowCloseConfirmation = true };
            ServiceLocator.Current.GetInstance<IMessenger>().Send(message);
            e.Cancel = message.Cancel;
            if (!e.Cancel)
                ServiceLocator.Current.GetInstance<IMessenger>().Send(new SendAMTBSignalMessage());
        }

        private static string PreferencesFile
        {
            get
            {
                var infoManager = ServiceLocator.Current.GetInstance<IInfoManager>();
                return Path.Combine(infoManager.GetDefaultRecorderUserPrefsPath(), infoManager.RecorderConfigFileName);
            }
        }

        private static bool IsWelcomeScreenShown()
        {
            return !File.Exists(PreferencesFile) || (bool?)XElement.Load(PreferencesFile).Attribute("ShowWelcomeScreen") != false;
        }

        private static void SaveWelcomeScreenShown(bool shown)
        {
            new XElement("RecorderPreferences", new XAttribute("ShowWelcomeScreen", shown)).Save(PreferencesFile);
        }
    }
}
