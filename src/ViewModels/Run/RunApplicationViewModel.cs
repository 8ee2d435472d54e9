/*
 * Edits a step that runs a command line with a startup folder, a post-run action and a run type.
 * Picking a file through FileChangedCommand fills the command line and guesses the run type and
 * folder from the path. LoadStep reads these values from the first original step's run binder, and
 * Validate requires a non-blank command line. BuildInputTags writes the values back into a run
 * binder, reusing the loaded binder and its parameter when editing.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.SystemPlugin.Actions.Run;
using BelveNex.Plugins.SystemPlugin.Binders.Run;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BelveNex.Recorder.Core.ViewModels.Run
{
    public class RunApplicationViewModel : StepContentViewModelBase
    {
        #region Commands
        /// <summary>
        /// Created by FileChangedCommand on first access and reused afterwards.
        /// </summary>
        private RelayCommand<RoutedPropertyChangedEventArgs<string>> m_FileChangedCommand;
        #endregion
        #region Properties
        /// <summary>
        /// Command Line
        /// Represents the command to execute
        /// </summary>
        private string commandLine = string.Empty;
        public string CommandLine
        {
            get
            {
                return commandLine;
            }
            set
            {
                // Unlike the setters below, this one raises a change notification even when the
                // value is unchanged.
                commandLine = value;
                RaisePropertyChanged(nameof(CommandLine), true);
            }
        }

        private bool m_AreCommandLineInvalid = false;
        public bool AreCommandLineInvalid
        {
            get
            {
                return m_AreCommandLineInvalid;
            }
            set
            {
                m_AreCommandLineInvalid = value;
                RaisePropertyChanged(nameof(AreCommandLineInvalid), false);
            }
        }

        /// <summary>
        /// StartupFolder
        /// Represents the command start path
        /// </summary>
        private string _StartupFolder = string.Empty;
        public string StartupFolder
        {
            get { return _StartupFolder; }
            set
            {
                // Notifies only on a real change, using ordinal comparison, so null and empty
                // count as different values.
                if (!string.Equals(_StartupFolder, value))
                {
                    _StartupFolder = value;
                    RaisePropertyChanged(nameof(StartupFolder), true);
                }
            }
        }
        /// <summary>
        /// PostRun
        /// Represents the posting of command after the execution of command
        /// </summary>
        private PostRunAction _PostRun = PostRunAction.HideWhileRunning;
        public PostRunAction PostRun
        {
            get
            {
                return _PostRun;
            }
            set
            {
                if (_PostRun != value)
                {
                    _PostRun = value;
                    RaisePropertyChanged(nameof(PostRun), true);
                }
            }
        }
        /// <summary>
        /// RunAs
        /// Represents how the application will be run: As Standard User, As Admin...
        /// </summary>
        private ApplicationRunType _RunAs = ApplicationRunType.StandardUser;
        public ApplicationRunType RunAs
        {
            get { return _RunAs; }
            set
            {
                if (_RunAs != value)
                {
                    _RunAs = value;
                    RaisePropertyChanged(nameof(RunAs), true);
                }
            }
        }

        public ICommand FileChangedCommand => m_FileChangedCommand ?? (m_FileChangedCommand = new RelayCommand<RoutedPropertyChangedEventArgs<string>>(FileChangedCommandExecuted));

       
        #endregion
        #region Initialization
        public RunApplicationViewModel(IRecorderPluginCoordinator pluginCoordinator,
                                        IMessenger messenger,
                                        IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {

        }

        #endregion
        #region Methods

        /// <summary>
        /// For example, the path C:\My Tools\job.bat yields that path in quotes as the command
        /// line, RunAs Hidden and the folder C:\My Tools. A null path yields just two quote
        /// characters.
        /// </summary>
        private void FileChangedCommandExecuted(RoutedPropertyChangedEventArgs<string> e)
        {
            //The user changed the filename, so automatically set the Command Line
            //Add quotes around the filename to protect against spaces in folders

            CommandLine = "\"" + e.NewValue + "\"";

            // CommandLine is already set before this block, so it keeps the new path even if a
            // later call throws. An exception skips whatever assignments remain and is not
            // reported.
            try
            {
                // The extension is lowered before matching, so ".BAT" counts as ".bat". A missing
                // extension, or any other one such as ".txt", selects CommandPrompt.
                switch ((System.IO.Path.GetExtension(e.NewValue) ?? string.Empty).ToLower())
                {
                    case ".bat":
                        RunAs = ApplicationRunType.Hidden;
                        break;
                    case ".exe":
                    case ".com":
                        RunAs = ApplicationRunType.StandardUser;
                        break;
                    default:
                        RunAs = ApplicationRunType.CommandPrompt;
                        break;
                }
                // For a root path such as C:\, GetDirectoryName returns null and Replace throws;
                // the catch then leaves the folder unchanged, although RunAs has already been set.
                // Any "%%" in the directory becomes " + ".
                StartupFolder = System.IO.Path.GetDirectoryName(e.NewValue)
                                             .Replace("%%", " + ");
            }
            catch (Exception)
            {
                //There was an error, the user can change it if they need to, but no need to notify them... ignore
            }
        }

        /// <summary>
        /// Builds exactly one run step. For runtime AML, or when no run binder was loaded, a new
        /// binder and parameter are used. Otherwise the loaded binder is updated and saved into its
        /// stored parameter.
        /// </summary>
        internal override IEnumerable<(AmlParam, IDataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam, IDataBinder)> newBinders = new List<(AmlParam, IDataBinder)>();

            var info = PluginCoordinator.RunActivityInfo;  //Get the required information for the selected activity (like Run)
            var ctx = new Recorder.Core.GUIContext.ContextStub() { Info = info };
            AmlParam param = AmPluginComponent.CreateParam(info);

            //Try to find the existing binder for this
            RunBinder runBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is RunBinder) as RunBinder;

            //If no binder... make a new one
            if (isRuntimeAml || runBinder == null)
            {
                runBinder = CreateBinder(info) as RunBinder;
            }
            else
            {
                //Otherwise we update the binder
                param = m_IncomingBinders[runBinder].StepParam;
            }

            runBinder.CommandLine = CommandLine;
            runBinder.PostRun = PostRun;
            runBinder.RunAs = RunAs;
            // An empty folder is never written, and on an edit a cleared folder is removed.
            if (!string.IsNullOrEmpty(StartupFolder))
            {
                    runBinder.StartupFolder = StartupFolder;
            }
            else
            {
                    runBinder.StartupFolder = null;
            }

            runBinder.Save(param, ctx);
            newBinders.Add((param, runBinder));

            return newBinders;
        }

        /// <summary>
        /// Only the first original step is read. If its binder is a run binder, it is loaded and
        /// registered in m_IncomingBinders with its parameter, version and enabled state for
        /// BuildInputTags to reuse, and its values are copied into the properties. Any other binder
        /// type leaves the properties as they were.
        /// </summary>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                Recorder.Core.GUIContext.ContextStub ctx = new Recorder.Core.GUIContext.ContextStub();

                AmlParam param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
                var info = pluginCoordinator.GetActivityInfo(param);
                ctx.Info = info;
                IDataBinder binder = CreateBinder(info);
                //If this is a run binder
                if (binder is RunBinder)
                {
                    RunBinder runBinder = (RunBinder)binder;
                    param.Activity = info;
                    param.ApplyActivityConstraints();
                    runBinder.Load(param, ctx);
                    m_IncomingBinders.Add(runBinder, new Constructs.TaskStepInfoConstruct() { StepParam = param, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });

                    //Populate properties from the saved aml
                    CommandLine = runBinder.CommandLine;
                    // If the binder returns null, StartupFolder becomes null rather than empty;
                    // BuildInputTags treats both the same way.
                    StartupFolder = runBinder.StartupFolder;
                    PostRun = runBinder.PostRun;
                    RunAs = runBinder.RunAs;
                }
            }
        }

        /// <summary>
        /// Resets the flag and clears earlier errors before checking. A blank or whitespace-only
        /// command line is the only failure; on failure one message is added and false is returned.
        /// </summary>
        internal override bool Validate()
        {
            AreCommandLineInvalid = false;

            ValidationErrors.Clear();

            AreCommandLineInvalid = string.IsNullOrWhiteSpace(CommandLine);

            if (AreCommandLineInvalid)
            {
                ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifyCommandLine);
            }


            return !AreCommandLineInvalid;
        }

        #endregion
    }
}
