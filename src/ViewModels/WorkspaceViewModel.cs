using BelveNex.Accessibility.UI;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Shelob;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Execution;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.Helpers.UI;
using BelveNex.Recorder.Core.Messages;
using BelveNex.Recorder.Core.ViewModels.Base;
using BelveNex.Recorder.Core.ViewModels.ControlInteract;
using BelveNex.Recorder.Core.ViewModels.Keyboard;
using BelveNex.Recorder.Core.ViewModels.Position;
using BelveNex.Recorder.Core.ViewModels.Run;
using BelveNex.Recorder.Core.ViewModels.Wait;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Resources.Recorder;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BelveNex.Licensing;

using BrowserInteractionTarget = BelveNex.Accessibility.BrowserInteractionTarget;
using BelveNex.Constructs.v11.Licensing;

namespace BelveNex.Recorder.Core.ViewModels
{
    using Recorder = global::BelveNex.Resources.Recorder.Recorder;

    /// <summary>
    /// Handle all the top level automation tasks.
    /// </summary>
    public class WorkspaceViewModel : AMViewModelBase
    {
        #region Property Members

        private readonly IControlSelector m_ControlSelector;
        private readonly IWebSelector m_WebSelector;
        private readonly ILicensingManager _licensingManager;
        private readonly IInfoManager _infoManager;

        private readonly ObservableCollection<StepViewModelBase> m_Steps = new ObservableCollection<StepViewModelBase>();
        private readonly IAmlService m_AmlService;
        private bool m_RefreshSteps;
        private readonly IPositionSelector m_PositionSelector;
        private readonly IExecutionManager m_ExecutionService;
        private readonly IDialogService _dialogService;
        private StepViewModelBase m_SelectedStep;
        private StepViewModelBase m_InViewRequestedStep;
        private string m_StatusBarMessage;
        private ExecutionState m_RunningState = ExecutionState.Idle;
        private bool m_IsStatusBarExpanded = true;
        private bool m_IsInvalidState = false;
        private bool m_IsSelectedStepInvalid = false;
        private int m_ErrorCount = 0;
        private bool m_IsStepListFocused;
        private bool _isOpeningBrowser = false;
        private bool _continueToWebSelection = false;
        private readonly IRecorderPluginCoordinator _pluginCoordinator;
        private readonly IExceptionManager _exceptionManager;
        private readonly IHelpManager _helpManager;

        #endregion

        #region Commands Members

        private RelayCommand m_InteractPositionCommand;
        private RelayCommand m_InteractControlCommand;
        private RelayCommand m_InteractWebCommand;
        private RelayCommand m_AddWaitCommand;
        private RelayCommand m_AddKeyBoardInputCommand;
        private RelayCommand m_OpenWebSessionCommand;
        private RelayCommand m_RunApplicationCommand;
        private RelayCommand m_StopAndSaveCommand;
        private RelayCommand<StepViewModelBase> m_StartRunCommand;
        private RelayCommand m_StopRunCommand;
        private RelayCommand m_LaunchHelpFileCommand;
        private RelayCommand m_ExitRunningStateCommand;
        private RelayCommand m_ToggleErrorMessageCommand;
        private RelayCommand<StepViewModelBase> m_DeleteCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceViewModel"/> class.
        /// </summary>
        /// <param name="amlService">The aml service.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="executionService">The execution service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="pluginCoordinator">The step plugin coordinator.</param>
        /// <param name="controlSelector">The control selector.</param>
        /// <param name="webSelector">The web selector.</param>
        /// <param name="exceptionManager">The exception manager.</param>
        /// <param name="helpManager">The help manager.</param>
        /// <exception cref="ArgumentNullException">amlService or executionService or dialogService or pluginCoordinator or controlSelector or webSelector or exceptionManager or helpManager</exception>
        public WorkspaceViewModel(IAmlService amlService, IMessenger messenger, IExecutionManager executionService, IDialogService dialogService, IRecorderPluginCoordinator pluginCoordinator, IExceptionManager exceptionManager, IHelpManager helpManager, IControlSelector controlSelector, IPositionSelector positionSelector, IWebSelector webSelector, ILicensingManager licensingManager, IInfoManager infoManager) : base(messenger)
        {
            SelectedStep = null;
            this.m_AmlService = amlService ?? throw new ArgumentNullException(nameof(amlService));
            this.m_ExecutionService = executionService ?? throw new ArgumentNullException(nameof(executionService));
            this._dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this._pluginCoordinator = pluginCoordinator ?? throw new ArgumentNullException(nameof(pluginCoordinator));
            this._exceptionManager = exceptionManager ?? throw new ArgumentNullException(nameof(exceptionManager));
            this._helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
            this.m_WebSelector = webSelector ?? throw new ArgumentNullException(nameof(webSelector));
            this._licensingManager = licensingManager ?? throw new ArgumentNullException(nameof(licensingManager));
            this._infoManager = infoManager ?? throw new ArgumentNullException(nameof(infoManager));
            this.m_WebSelector.SelectionEnded += WebSelector_SelectionEnded;
            this.m_ControlSelector = controlSelector ?? throw new ArgumentNullException(nameof(controlSelector));
            this.m_ControlSelector.SelectionEnded += ControlSelector_SelectionEnded;
            this.m_PositionSelector = positionSelector ?? throw new ArgumentNullException(nameof(positionSelector));
            this.m_PositionSelector.PositionSelectionEnded += PositionSelector_PositionSelectionEnded;
            // Any add, remove or move in the step list marks the recording as needing a save; step
            // edits reach IsDirty only through DirtyMessage.
            this.m_Steps.CollectionChanged += (sender, args) => IsDirty = true;

            // Save request from the host. Nothing happens when the recording is clean, so an
            // unchanged recording closes without a prompt or a save.
            MessengerInstance.Register<SaveFileMessage>(this, msg =>
            {
                if (IsDirty)
                {
                    var launchSave = true;

                    // When the close confirmation is shown, the dialog decides both whether to
                    // save and whether the close is cancelled; declining to save can still let the
                    // close go ahead.
                    if (msg.ShowCloseConfirmation)
                    {
                        (launchSave, msg.Cancel) = this._dialogService.LaunchCloseConfirmationDialog();
                    }

                    if (launchSave)
                    {
                        // A recording with any invalid step is never written; the close is
                        // cancelled so the user can fix the errors first.
                        if (!ValidateSteps())
                        {
                            _dialogService.LaunchUnableToSaveDialog();
                            msg.Cancel = true;
                            return;
                        }

                        // The plugin runtime is reset before saving, as Stop & Save does.
                        _pluginCoordinator.ResetRuntime(false);
                        // The close is cancelled when the save fails, and a cancel already chosen
                        // in the dialog is kept even if the save succeeds.
                        msg.Cancel = !m_AmlService.SaveSteps(Steps, RecorderConstruct?.FileName, RecorderConstruct?.RecordID) || msg.Cancel;
                    }
                }
            });

            MessengerInstance.Register<SendAMTBSignalMessage>(this, msg =>
            {
                m_AmlService.SendSignal(RecorderConstruct?.AMTBHandle);
            });

            MessengerInstance.Register<StepRuntimeStatusMessage>(this, msg =>
            {
                HandleRuntimeStepStatus(msg.Status, msg.StepIndex, msg.ErrorMessage);
            });

            MessengerInstance.Register<ExecutionStatusMessage>(this, msg =>
            {
                HandleRuntimeStatus(msg.Status);
            });

            MessengerInstance.Register<DirtyMessage>(this, msg =>
            {
                IsDirty = msg.IsDirty;
            });

            MessengerInstance.Register<KeyDownMessage>(this, msg =>
            {
                if (msg.KeyArgs.Key == Key.F1)
                {
                    _dialogService.LaunchHelpFile();
                }

                if (msg.KeyArgs.Key == Key.F5)
                {
                    // Ctrl+F5 runs only the selected step and does nothing without a selection;
                    // plain F5 runs the whole list (null parameter).
                    if ((msg.KeyArgs.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
                    {
                        if (SelectedStep != null)
                        {
                            // Execute consults the command's CanExecute, so no step is started
                            // while a run is in progress.
                            StartRunCommand.Execute(SelectedStep);
                        }
                    }
                    else
                    {
                        StartRunCommand.Execute(null);
                    }
                }
                else if (msg.KeyArgs.Key == Key.S && (msg.KeyArgs.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0 && (msg.KeyArgs.KeyboardDevice.Modifiers & ModifierKeys.Alt) != 0)
                {
                    StopAndSaveCommand.Execute(null);
                }
                else if (msg.KeyArgs.Key == Key.Delete)
                {
                    if (SelectedStep != null)
                    {
                        DeleteCommand.Execute(SelectedStep);
                    }
                }
            });

            MessengerInstance.Register<StopRuntimeExecutionMessage>(this, msg =>
            {
                // Stop is only sent while a run is in progress, matching StopRunCommandCanExecute.
                if (RunningState == ExecutionState.Run)
                {
                    StopRunCommand.Execute(null);
                }
            });

            MessengerInstance.Register<DeleteStepMessage>(this, msg =>
            {
                if (msg.Step != null)
                {
                    // Unlike the Delete key path, a delete requested by message goes through
                    // CanExecute, so steps cannot be removed during a run or initialization.
                    if (DeleteCommand.CanExecute(msg.Step))
                    {
                        DeleteCommand.Execute(msg.Step);
                    }
                }
            });
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the recorder construct.
        /// </summary>
        /// <value>The recorder construct.</value>
        public RecorderConstruct RecorderConstruct { get; set; }

        /// <summary>
        /// Gets or sets the region aml.
        /// </summary>
        /// <value>The region aml.</value>
        public string RegionAML { get; set; }

        /// <summary>
        /// Gets or sets the end region aml.
        /// </summary>
        /// <value>The end region aml.</value>
        public string EndRegionAML { get; set; }

        /// <summary>
        /// Gets the steps.
        /// </summary>
        /// <value>The steps.</value>
        public ObservableCollection<StepViewModelBase> Steps => this.m_Steps;

        /// <summary>
        /// Gets or sets a value indicating whether [refresh steps].
        /// </summary>
        /// <value><c>true</c> if [refresh steps]; otherwise, <c>false</c>.</value>
        public bool RefreshSteps
        {
            get => this.m_RefreshSteps;
            set
            {
                this.m_RefreshSteps = value;
                RaisePropertyChanged(nameof(RefreshSteps));
            }
        }

        /// <summary>
        /// Gets or sets the state of the running.
        /// </summary>
        /// <value>The state of the running.</value>
        public ExecutionState RunningState
        {
            get => this.m_RunningState;
            set
            {
                this.m_RunningState = value;
                RaisePropertyChanged(nameof(RunningState));
                // Command enablement depends on RunningState, so the UI is told to requery
                // CanExecute after every change. The null check matters because SelectedStep is
                // assigned in the constructor before _dialogService is set.
                _dialogService?.InValidateCommandQueryOnUIThread();
            }
        }

        /// <summary>
        /// Gets or sets the selected step.
        /// </summary>
        /// <value>The selected step.</value>
        public StepViewModelBase SelectedStep
        {
            get => this.m_SelectedStep;
            set => this.SetSelectedStep(value);
        }

        /// <summary>
        /// Sets the selected step.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="runValidation">if set to <c>true</c> [run validation].</param>
        internal virtual void SetSelectedStep(StepViewModelBase value, bool runValidation = true)
        {
            // A step not in the list is ignored and the previous selection kept; null always
            // clears it. The rest of the method still runs either way.
            if (value == null || Steps.Any(x => x == value))
            {
                m_SelectedStep = value;
            }

            // All() is used only to visit every step; the lambda returns true so the loop never
            // stops early. It clears running and error highlights from any earlier run.
            Steps.All(s =>
            {
                s.IsRunning = false;
                s.IsErrorState = false;
                return true;
            });

            // Validation runs when a step is selected, or when errors are already shown so the
            // status can clear once they are fixed. Selecting nothing with no known errors resets
            // to idle without validating.
            if (SelectedStep != null || IsInvalidState)
            {
                // New steps pass runValidation = false so a freshly added, still empty step does
                // not at once put the workspace into the error state.
                if (runValidation && !ValidateSteps())
                {
                    StatusBarMessage = string.Format(Recorder.R.WorkspaceFixErrorMessage, ErrorCount);
                    RunningState = ExecutionState.Error;
                }
                else
                {
                    StatusBarMessage = m_SelectedStep == null ? Recorder.R.WorkspaceInfoMessage : Recorder.R.WorkspaceStepInfoMessage;
                    RunningState = ExecutionState.Idle;
                }
            }
            else
            {
                StatusBarMessage = Recorder.R.WorkspaceInfoMessage;
                RunningState = ExecutionState.Idle;
            }

            RaisePropertyChanged(nameof(SelectedStep));
        }

        /// <summary>
        /// Gets or sets the in view requested step.
        /// </summary>
        /// <value>The in view requested step.</value>
        public StepViewModelBase InViewRequestedStep
        {
            get => this.m_InViewRequestedStep;
            set
            {
                this.m_InViewRequestedStep = value;
                RaisePropertyChanged(nameof(InViewRequestedStep));
            }
        }

        /// <summary>
        /// Gets or sets the status bar message.
        /// </summary>
        /// <value>The status bar message.</value>
        public string StatusBarMessage
        {
            get => this.m_StatusBarMessage;
            set
            {
                this.m_StatusBarMessage = value;
                RaisePropertyChanged(nameof(StatusBarMessage));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is status bar expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is status bar expanded; otherwise, <c>false</c>.</value>
        public bool IsStatusBarExpanded
        {
            get => this.m_IsStatusBarExpanded;
            set
            {
                this.m_IsStatusBarExpanded = value;
                RaisePropertyChanged(nameof(IsStatusBarExpanded));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in invalid state.
        /// </summary>
        /// <value><c>true</c> if this instance is in invalid state; otherwise, <c>false</c>.</value>
        public bool IsInvalidState
        {
            get => this.m_IsInvalidState;
            set
            {
                this.m_IsInvalidState = value;
                RaisePropertyChanged(nameof(IsInvalidState));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected step invalid.
        /// </summary>
        /// <value><c>true</c> if this instance is selected step invalid; otherwise, <c>false</c>.</value>
        public bool IsSelectedStepInvalid
        {
            get => this.m_IsSelectedStepInvalid;
            set
            {
                this.m_IsSelectedStepInvalid = value;
                RaisePropertyChanged(nameof(IsSelectedStepInvalid));
            }
        }

        /// <summary>
        /// Gets or sets the error count.
        /// </summary>
        /// <value>The error count.</value>
        public int ErrorCount
        {
            get => this.m_ErrorCount;
            set
            {
                this.m_ErrorCount = value;
                RaisePropertyChanged(nameof(ErrorCount));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is step list focused.
        /// </summary>
        /// <value><c>true</c> if this instance is step list focused; otherwise, <c>false</c>.</value>
        public bool IsStepListFocused
        {
            get => this.m_IsStepListFocused;
            set
            {
                this.m_IsStepListFocused = value;
                RaisePropertyChanged(nameof(IsStepListFocused));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
        public bool IsDirty { get; private set; }

        #endregion

        #region Commands Methods

        /// <summary>
        /// Gets the interact position command.
        /// </summary>
        /// <value>The interact position command.</value>
        public ICommand InteractPositionCommand
        {
            get
            {
                // Commands are created lazily and cached, so the view always binds to the same
                // instance.
                if (this.m_InteractPositionCommand == null)
                {
                    this.m_InteractPositionCommand = new RelayCommand(InteractPositionCommandExecuted, AnyAddStepCommandCanExecute);
                }
                return this.m_InteractPositionCommand;
            }
        }

        /// <summary>
        /// Interact Position Command method.
        /// </summary>
        private void InteractPositionCommandExecuted()
        {
            // Leaves any finished or failed run state first. The recorder window is then hidden so
            // it does not cover the screen point being picked;
            // PositionSelector_PositionSelectionEnded shows it again.
            this.ExitRunningStateCommand.Execute(null);
            this._dialogService.SetWindowVisibility(false);
            this.m_PositionSelector.StartSelection();
        }

        /// <summary>
        /// Gets the interact control command.
        /// </summary>
        /// <value>The interact control command.</value>
        public ICommand InteractControlCommand
        {
            get
            {
                if (this.m_InteractControlCommand == null)
                {
                    this.m_InteractControlCommand = new RelayCommand(InteractControlCommandExecuted, AnyAddStepCommandCanExecute);
                }
                return this.m_InteractControlCommand;
            }
        }

        /// <summary>
        /// Anies the add step command can execute.
        /// </summary>
        /// <returns></returns>
        private bool AnyAddStepCommandCanExecute()
        {
            // Adding steps is blocked while a run is initializing or running, since the executor
            // works on a snapshot of the list.
            return RunningState != ExecutionState.Run && RunningState != ExecutionState.Initialize;
        }

        /// <summary>
        /// Interact Control Command method.
        /// </summary>
        private void InteractControlCommandExecuted()
        {
            this.ExitRunningStateCommand.Execute(null);
            this._dialogService.SetWindowVisibility(false);
            this.m_ControlSelector.StartSelection();
        }

        /// <summary>
        /// Gets the interact web command.
        /// </summary>
        /// <value>The interact web command.</value>
        public ICommand InteractWebCommand
        {
            get
            {
                if (this.m_InteractWebCommand == null)
                {
                    this.m_InteractWebCommand = new RelayCommand(InteractWebCommandExecuted, AnyAddStepCommandCanExecute);
                }
                return this.m_InteractWebCommand;
            }
        }

        /// <summary>
        /// Interact Web Command method.
        /// </summary>
        private void InteractWebCommandExecuted()
        {
            // With no web session open, the user is first sent through the open-session dialog.
            // The flag makes CompleteOpeningBrowser start web selection once the browser has
            // opened.
            this._continueToWebSelection = !m_WebSelector.IsAnyBelvenexSessionAvailable();

            if (this._continueToWebSelection)
            {
                this.OpenWebSessionCommand.Execute(null);
            }
            else
            {
                this.ExitRunningStateCommand.Execute(null);
                this._dialogService.SetWindowVisibility(false);
                m_WebSelector.StartSelection();
            }
        }

        /// <summary>
        /// Gets the add wait command.
        /// </summary>
        /// <value>The add wait command.</value>
        public ICommand AddWaitCommand
        {
            get
            {
                if (this.m_AddWaitCommand == null)
                {
                    this.m_AddWaitCommand = new RelayCommand(AddWaitCommandExecuted, AnyAddStepCommandCanExecute);
                }
                return this.m_AddWaitCommand;
            }
        }

        /// <summary>
        /// Add wait command method.
        /// </summary>
        private void AddWaitCommandExecuted()
        {
            this.ExitRunningStateCommand.Execute(null);
            StepViewModelBase waitViewModel = new WaitViewModel(_pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);
            // The step takes the recording ID so it belongs to the current recording; null when no
            // RecorderConstruct is set.
            waitViewModel.RecorderStepConstruct.RecordID = RecorderConstruct?.RecordID;
            m_Steps.Add(waitViewModel);
            // Validation is skipped for a new wait step, which starts without its settings filled
            // in.
            SetSelectedStep(waitViewModel, false);
            BringIntoView(waitViewModel);
            FocusStepList();
        }

        /// <summary>
        /// Gets the add keyboard command.
        /// </summary>
        /// <value>The add key board input command.</value>
        public ICommand AddKeyBoardInputCommand
        {
            get
            {
                if (this.m_AddKeyBoardInputCommand == null)
                {
                    this.m_AddKeyBoardInputCommand = new RelayCommand(AddKeyBoardInputExecuted, AnyAddStepCommandCanExecute);
                }
                return this.m_AddKeyBoardInputCommand;
            }
        }

        /// <summary>
        /// Add Keyboard command method
        /// </summary>
        private void AddKeyBoardInputExecuted()
        {
            this.ExitRunningStateCommand.Execute(null);
            StepViewModelBase keyboardViewModel = new KeyboardViewModel(_pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);
            keyboardViewModel.RecorderStepConstruct.RecordID = RecorderConstruct?.RecordID;
            m_Steps.Add(keyboardViewModel);
            SetSelectedStep(keyboardViewModel, false);
            BringIntoView(keyboardViewModel);
            FocusStepList();
        }

        /// <summary>
        /// Gets the open web session command.
        /// </summary>
        /// <value>The open web session command.</value>
        public ICommand OpenWebSessionCommand
        {
            get
            {
                if (this.m_OpenWebSessionCommand == null)
                {
                    this.m_OpenWebSessionCommand = new RelayCommand(OpenWebSessionCommandExecuted, AnyAddStepCommandCanExecute);
                }
                return this.m_OpenWebSessionCommand;
            }
        }

        /// <summary>
        /// Open web session command method.
        /// </summary>
        private void OpenWebSessionCommandExecuted()
        {
            this.ExitRunningStateCommand.Execute(null);

            (var closed, var defaultName, var browserType, var url) = this._dialogService.LaunchOpenWebSessionDialog(m_WebSelector.GetRecorderNextSessionName(), WebViewModel.SupportedBrowserTypes);

            if (!closed)
            {
                var viewModel = new WebOpenBrowserViewModel(defaultName, browserType, url, m_WebSelector, _pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);
                // The list view is refreshed because the web step changes session-dependent
                // content for other steps.
                AddStepToList(viewModel, refresh: true);
                // Set before execution starts so the run's final status is treated as the end of
                // browser opening in CompleteOpeningBrowser.
                _isOpeningBrowser = true;
                // Only the new open-browser step is run, so the session exists before any web
                // selection.
                ExecuteStep(viewModel);
            }
        }

        /// <summary>
        /// Gets the run application command.
        /// </summary>
        /// <value>The run application command.</value>
        public ICommand RunApplicationCommand
        {
            get
            {
                if (this.m_RunApplicationCommand == null)
                {
                    this.m_RunApplicationCommand = new RelayCommand(AddRunApplicationCommand, AnyAddStepCommandCanExecute);
                }
                return this.m_RunApplicationCommand;
            }
        }

        /// <summary>
        /// Add run application command method.
        /// </summary>
        private void AddRunApplicationCommand()
        {
            this.ExitRunningStateCommand.Execute(null);
            StepViewModelBase runViewModel = new RunViewModel(_pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);
            AddStepToList(runViewModel);
        }

        /// <summary>
        /// Gets the stop and save command.
        /// </summary>
        /// <value>The stop and save command.</value>
        public ICommand StopAndSaveCommand
        {
            get
            {
                if (this.m_StopAndSaveCommand == null)
                {
                    this.m_StopAndSaveCommand = new RelayCommand(StopAndSaveCommandExecuted, StopAndSaveCommandCanExecute);
                }
                return this.m_StopAndSaveCommand;
            }
        }

        /// <summary>
        /// Check Stop and Save command method.
        /// </summary>
        /// <returns></returns>
        private bool StopAndSaveCommandCanExecute()
        {
            // Save is also disabled while errors are known, so invalid steps are never written
            // from this path.
            var canExecute = RunningState != ExecutionState.Run && RunningState != ExecutionState.Initialize && !IsInvalidState;
            return canExecute;
        }

        /// <summary>
        /// Stop and Save command method.
        /// </summary>
        private void StopAndSaveCommandExecuted()
        {
            this.ExitRunningStateCommand.Execute(null);

            // Validation runs again because steps may have been edited since the last check, and
            // IsInvalidState must be current before saving.
            ValidateSteps();

            if (IsInvalidState)
            {
                RunningState = ExecutionState.Error;
                StatusBarMessage = string.Format(Recorder.R.WorkspaceFixErrorMessage, ErrorCount);
            }
            else
            {
                // The plugin runtime is reset before saving; the steps are then saved, the signal
                // is sent to the task editor and the recorder closes only if the save succeeded.
                _pluginCoordinator.ResetRuntime(false);
                // RecorderConstruct.FileName is read without a null check, so this path expects a
                // RecorderConstruct to be set.
                if (m_AmlService.SaveSteps(Steps, RecorderConstruct.FileName, RecorderConstruct?.RecordID))
                {
                    m_AmlService.SendSignal(RecorderConstruct.AMTBHandle);
                    MessengerInstance.Send(new CloseMessage());
                }
            }
        }

        /// <summary>
        /// Gets the start run command.
        /// </summary>
        /// <value>The start run command.</value>
        public ICommand StartRunCommand
        {
            get
            {
                if (this.m_StartRunCommand == null)
                {
                    this.m_StartRunCommand = new RelayCommand<StepViewModelBase>(StartRunCommandExecuted, StartRunCommandCanExecute);
                }
                return this.m_StartRunCommand;
            }
        }

        /// <summary>
        /// Check Start Run command method.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns></returns>
        private bool StartRunCommandCanExecute(StepViewModelBase param)
        {
            var canExecute = RunningState != ExecutionState.Run && RunningState != ExecutionState.Initialize;

            // A null parameter means "run all": it needs at least one step and no invalid step.
            if (param == null)
            {
                //Disabled when there are no steps or an invalid state exists.
                canExecute = canExecute && Steps.Count > 0 && !IsInvalidState;
            }
            else
            {
                //Disabled when the selected state is invalid.
                canExecute = canExecute && !IsSelectedStepInvalid;
            }

            return canExecute;
        }

        /// <summary>
        /// Start Run command method.
        /// </summary>
        /// <param name="param">Step to execute</param>
        private void StartRunCommandExecuted(StepViewModelBase param)
        {
            this.ExitRunningStateCommand.Execute(null);

            if (param == null)
            {
                ValidateSteps();

                if (IsInvalidState)
                {
                    RunningState = ExecutionState.Error;
                    StatusBarMessage = string.Format(Recorder.R.WorkspaceFixErrorMessage, ErrorCount);
                    return;
                }
            }
            else if (IsSelectedStepInvalid)
            {
                RunningState = ExecutionState.Error;
                StatusBarMessage = string.Format(Recorder.R.WorkspaceFixErrorMessage, ErrorCount);
                return;
            }

            // True means a single-step run; the plugin runtime is reset to suit either a full or a
            // partial run.
            _pluginCoordinator.ResetRuntime(param != null);

            ExecuteStep(param);
        }

        /// <summary>
        /// Executes a step.
        /// </summary>
        /// <param name="step">Step to be executed.</param>
        private void ExecuteStep(StepViewModelBase step)
        {
            // Execution runs on a worker thread so the UI stays responsive; progress comes back
            // through StepRuntimeStatusMessage and ExecutionStatusMessage.
            // The executor receives a copy of the list, taken here on the UI thread, so later
            // changes to Steps do not affect a run in progress. A null step means run all.
            var steps = Steps.ToList();
            Task.Factory.StartNew(() =>
            {
                m_ExecutionService.StartExecution(steps, step);
            });
        }

        /// <summary>
        /// Gets the stop run command.
        /// </summary>
        /// <value>The stop run command.</value>
        public ICommand StopRunCommand
        {
            get
            {
                if (this.m_StopRunCommand == null)
                {
                    this.m_StopRunCommand = new RelayCommand(StopRunCommandExecuted, StopRunCommandCanExecute);
                }
                return this.m_StopRunCommand;
            }
        }

        /// <summary>
        /// Check Stop Run command method.
        /// </summary>
        /// <returns></returns>
        private bool StopRunCommandCanExecute()
        {
            return RunningState == ExecutionState.Run;
        }

        /// <summary>
        /// Stop Run command method.
        /// </summary>
        private void StopRunCommandExecuted()
        {
            try
            {
                // Failures while stopping are reported, not thrown, so a stop from a key press or
                // message cannot crash the recorder.
                m_ExecutionService.StopExecution();
            }
            catch (Exception e)
            {
                _exceptionManager.HandleException("Belvenex Recorder 2022", e);
            }
        }

        /// <summary>
        /// Gets the launch help file command.
        /// </summary>
        /// <value>The launch help file command.</value>
        public ICommand LaunchHelpFileCommand
        {
            get
            {
                if (this.m_LaunchHelpFileCommand == null)
                {
                    this.m_LaunchHelpFileCommand = new RelayCommand(LaunchHelpFileCommandExecuted);
                }
                return this.m_LaunchHelpFileCommand;
            }
        }

        /// <summary>
        /// Launch help file command method.
        /// </summary>
        private void LaunchHelpFileCommandExecuted()
        {
            try
            {
                _helpManager.OpenTopic(HelpTopics.RecorderWorkspace);
            }
            catch (Exception e)
            {
                _exceptionManager.HandleException("Belvenex Recorder 2022", e);
            }
        }

        /// <summary>
        /// Gets the exit running state command.
        /// </summary>
        /// <value>The exit running state command.</value>
        public ICommand ExitRunningStateCommand
        {
            get
            {
                if (this.m_ExitRunningStateCommand == null)
                {
                    this.m_ExitRunningStateCommand = new RelayCommand(ExitRunningStateCommandExecuted);
                }
                return this.m_ExitRunningStateCommand;
            }
        }

        /// <summary>
        /// Exit running state command method.
        /// </summary>
        private void ExitRunningStateCommandExecuted()
        {
            Steps.All(s =>
            {
                s.IsRunning = false;
                s.IsErrorState = false;
                return true;
            });
            RunningState = ExecutionState.Idle;

            if (SelectedStep == null)
                StatusBarMessage = Recorder.R.WorkspaceInfoMessage;
            else
            {
                // Reassigning the selection re-runs SetSelectedStep, which revalidates and
                // refreshes the error state for the current steps.
                SelectedStep = SelectedStep;
                // Set after the reassignment and overrides the message SetSelectedStep chose;
                // RunningState may still be Error from validation.
                StatusBarMessage = Recorder.R.WorkspaceStepInfoMessage;
            }

            // The status bar is collapsed whenever the user starts a new action.
            IsStatusBarExpanded = false;
        }

        /// <summary>
        /// Gets the toggle error message command.
        /// </summary>
        /// <value>The toggle error message command.</value>
        public ICommand ToggleErrorMessageCommand
        {
            get
            {
                if (this.m_ToggleErrorMessageCommand == null)
                {
                    this.m_ToggleErrorMessageCommand = new RelayCommand(ToggleErrorMessageCommandExecuted);
                }
                return this.m_ToggleErrorMessageCommand;
            }
        }

        /// <summary>
        /// Toggle error message command method.
        /// </summary>
        private void ToggleErrorMessageCommandExecuted()
        {
            IsStatusBarExpanded = !IsStatusBarExpanded;
        }

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        /// <value>The delete command.</value>
        public ICommand DeleteCommand =>
            m_DeleteCommand ?? (m_DeleteCommand = new RelayCommand<StepViewModelBase>(DeleteCommandExecuted, DeleteCommandCanExecute));

        /// <summary>
        /// Checks the delete command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool DeleteCommandCanExecute(StepViewModelBase parameter)
        {
            return RunningState != ExecutionState.Run && RunningState != ExecutionState.Initialize;
        }

        /// <summary>
        /// Delete Step command method
        /// </summary>
        private void DeleteCommandExecuted(StepViewModelBase parameter)
        {
            // A step that owns a web session also takes that session with it, so later web steps
            // no longer offer it.
            Steps.Remove(parameter);
            if (parameter.ContentContext is IWebSession session)
            {
                m_WebSelector.DeleteSession(session);
            }

            // The view is refreshed so the remaining steps update after the removal, including any
            // session change.
            RefreshStepsView();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Control selector selection end event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ObjectSelectionEndedEventArgs"/> instance containing the event data.</param>
        private void ControlSelector_SelectionEnded(object sender, ObjectSelectionEndedEventArgs args)
        {
            // The window was hidden when selection started; it is shown again even if the
            // selection was cancelled.
            this._dialogService.SetWindowVisibility(true);

            if (args != null && args.Selected != null)
            {
                ControlInteractViewModel viewModel = new ControlInteractViewModel(args.Selected, args.ShowableContext, _pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);

                // A control step is only added when its captured properties are usable; otherwise
                // the selection is dropped.
                if (viewModel.IsControlPropertiesValid())
                {
                    AddStepToList(viewModel);
                }
            }
        }

        /// <summary>
        /// Handles the SelectionEnded event of the WebSelector control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="BrowserSelectionEndedEventArgs"/> instance containing the event data.</param>
        private void WebSelector_SelectionEnded(object sender, BrowserSelectionEndedEventArgs args)
        {
            this._dialogService.SetWindowVisibility(true);
            if (args != null)
            {
                StepViewModelBase viewModel = null;

                // Page content gets a document step, a tab or its new-tab button a tab step, and
                // any other recognised target (browser buttons, address bar) a browser step. An
                // Undefined target adds no step.
                if (args.Target == BrowserInteractionTarget.WebView)
                {
                    viewModel = new WebDocumentViewModel(args, m_WebSelector, _pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);
                }
                else if (args.Target == BrowserInteractionTarget.TabSelected || args.Target == BrowserInteractionTarget.NewTabSelected)
                {
                    viewModel = new WebBrowserTabViewModel(args, m_WebSelector, _pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);
                }
                else if (args.Target != BrowserInteractionTarget.Undefined)
                {
                    viewModel = new WebBrowserViewModel(args, m_WebSelector, _pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);
                }

                if (viewModel != null)
                {
                    AddStepToList(viewModel, refresh: true);
                }
            }
        }

        /// <summary>
        /// Handles the PositionSelectionEnded event of the PositionSelector control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PositionSelectionEndedEventArgs"/> instance containing the event data.</param>
        private void PositionSelector_PositionSelectionEnded(object sender, PositionSelectionEndedEventArgs args)
        {
            this._dialogService.SetWindowVisibility(true);

            if (args != null)
            {
                StepViewModelBase positionViewModel = new PositionViewModel(args.MouseX, args.MouseY, args.Window, args.WindowX, args.WindowY,
                    _pluginCoordinator, MessengerInstance, _exceptionManager, _helpManager);
                AddStepToList(positionViewModel);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new step to the Step list
        /// </summary>
        private void AddStepToList(StepViewModelBase step, bool refresh = false)
        {
            // Every added step is tagged with the current recording ID before it goes into the
            // list.
            step.RecorderStepConstruct.RecordID = RecorderConstruct?.RecordID;
            m_Steps.Add(step);
            if (refresh)
            {
                RefreshStepsView();
            }
            // The new step becomes the selection without validation, so a just-captured step that
            // still needs input is not flagged at once.
            SetSelectedStep(step, false);
            BringIntoView(step);
            FocusStepList();
        }

        /// <summary>
        /// Loads the Execution Services 'license'.
        /// </summary>
        /// <param name="filePath"></param>
        public void LoadExecutionLicense(string filePath)
        {
            // In BPA mode the license is read from the given file; a missing path or a blank file
            // leaves the executor's license unchanged. Read or parse errors go to the caller.
            if (_infoManager.IsBPA)
            {
                try
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        var licenseString = FileUtilities.ReadAllText(filePath);

                        if (!string.IsNullOrWhiteSpace(licenseString))
                        {
                            m_ExecutionService.License.DeserializeFromXmlToThis(licenseString);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                // Otherwise the license comes from the licensing manager, and filePath is not
                // used.
                _licensingManager.GetLicenseKeyInfo(out LicenseKeyInfo data);
                m_ExecutionService.License = data;
            }
        }

        /// <summary>
        /// Resets and sets the 'RefreshSteps' property to trigger the recorder steps -
        /// so that the recorder runs an update.
        /// </summary>
        public void RefreshStepsView()
        {
            // Setting false then true always raises a change, even if the value was already true,
            // so the view refreshes every time.
            this.RefreshSteps = false;
            this.RefreshSteps = true;
        }

        /// <summary>
        /// Tries to bring the step inside UI's visible screen (Scrolls the list as needed).
        /// </summary>
        /// <param name="step"></param>
        public void BringIntoView(StepViewModelBase step)
        {
            bool inView = false;
            int j = 0;

            // Assignment is retried up to 9 times if a handler of the property change throws.
            // After the ninth failure the request is dropped without an error.
            while (!inView && j < 9)
            {
                try
                {
                    this.InViewRequestedStep = step;
                    inView = true;
                }
                catch { j++; }
            }
        }

        /// <summary>
        /// Loads an outputted Automation Markup Language (AML) file so i can be viewed
        /// and edited in the Recorder.
        /// </summary>
        public void LoadFileData()
        {
            if (!string.IsNullOrEmpty(RecorderConstruct?.FileName))
            {
                var stepData = m_AmlService.LoadStepsFromFile(RecorderConstruct.FileName);
                // The recording ID is read after loading, so it reflects the loaded file. New
                // steps added later take this ID.
                RecorderConstruct.RecordID = m_AmlService.GetRecordingID();
                if (stepData != null && stepData.Count > 0)
                {
                    foreach (StepViewModelBase step in stepData)
                    {
                        Steps.Add(step);
                    }
                }
            }

            // The loaded steps raised CollectionChanged and set IsDirty; it is cleared so an
            // unchanged file does not prompt for a save.
            IsDirty = false;
        }

        /// <summary>
        /// Loads the variables and expression builder data.
        /// </summary>
        /// <param name="VariableFileName">Name of the variable file.</param>
        /// <param name="ExpressionBuilderFileName">Name of the expression builder file.</param>
        public void LoadVariablesAndExpressionBuilderData(string VariableFileName, string ExpressionBuilderFileName)
        {
            if (!string.IsNullOrEmpty(VariableFileName))
            {
                m_AmlService.LoadVariables(VariableFileName);
            }

            if (!string.IsNullOrEmpty(ExpressionBuilderFileName))
            {
                m_AmlService.LoadExpressionBuilderData(ExpressionBuilderFileName);
            }
        }

        /// <summary>
        /// Checks all steps for correctness. This means that all required
        /// properties are set to meaningful values to allow successful project execution.
        /// </summary>
        /// <returns>True if everything is valid. False otherwise.</returns>
        public bool ValidateSteps()
        {
            // The flags and count are reset on each call, so they only ever describe the latest
            // validation. An empty list counts as valid.
            IsInvalidState = false;
            IsSelectedStepInvalid = false;
            ErrorCount = 0;

            if (Steps.Any())
            {
                foreach (var step in Steps)
                {
                    // Every step is validated, not just the first failing one, so ErrorCount holds
                    // the total; e.g. 2 invalid steps out of 5 give ErrorCount 2.
                    var isValid = step.Validate();
                    if (!isValid)
                    {
                        IsInvalidState = true;
                        ErrorCount++;
                    }

                    if (SelectedStep == step)
                    {
                        // The selected step's own validity is tracked on its own so a single-step
                        // run can go ahead while other steps are invalid.
                        IsSelectedStepInvalid = !isValid;
                    }
                }
            }

            return !IsInvalidState;
        }

        /// <summary>
        /// Uses an ordered approach to ensure the list takes focus.
        /// </summary>
        public void FocusStepList()
        {
            // Resetting to false first makes the view see a change and take focus again, even if
            // the flag was already true.
            this.IsStepListFocused = false;
            this.IsStepListFocused = true;
        }

        /// <summary>
        /// Handle the associated runtime state.
        /// </summary>
        /// <param name="status">Runtime Execution status</param>
        public void HandleRuntimeStatus(ExecutionState status)
        {
            this.RunningState = status;

            // Once the run is underway the busy indicator set during Initialize is cleared.
            if (RunningState == ExecutionState.Run)
            {
                _dialogService.SetBusyState(false);
            }
            else if (RunningState == ExecutionState.Success)
            {
                this.StatusBarMessage = Recorder.R.WorkspaceSuccessMessage;
                // Success, Stop and Error end a run, so each one finishes any pending browser
                // opening.
                CompleteOpeningBrowser(status);
            }
            else if (RunningState == ExecutionState.Stop)
            {
                this.StatusBarMessage = Recorder.R.WorkspaceStopMessage;
                CompleteOpeningBrowser(status);
            }
            else if (RunningState == ExecutionState.Initialize)
            {
                _dialogService.SetBusyState(true);
                // Highlights from an earlier run are cleared before a new run starts.
                Steps.All(s =>
                {
                    s.IsRunning = false;
                    s.IsErrorState = false;
                    return true;
                });

                this.StatusBarMessage = Recorder.R.WorkspaceInitializeRunMessage;
            }
            else if (RunningState == ExecutionState.Error)
            {
                CompleteOpeningBrowser(status);
            }
        }

        /// <summary>
        /// Handle the runtime state per step basis.
        /// </summary>
        /// <param name="status">Runtime Execution state</param>
        /// <param name="stepIndex">The step index associated to the runtime event.</param>
        public void HandleRuntimeStepStatus(ExecutionState status, int stepIndex, string errorMessage)
        {
            StepViewModelBase step = null;

            // An index past the end of the list is tolerated: the status message is still updated,
            // but no step is marked. A negative index is not checked and would throw on the
            // indexer.
            if (stepIndex < Steps.Count)
            {
                step = Steps[stepIndex];
            }

            switch (status)
            {
                case ExecutionState.Run:
                    Steps.All(s =>
                    {
                        s.IsRunning = false;
                        s.IsErrorState = false;
                        return true;
                    });

                    if (step != null)
                    {
                        step.IsRunning = true;
                        BringIntoView(step);
                    }

                    // The executor's index is zero-based, so it is shown one-based; index 0 is
                    // shown as step 1.
                    StatusBarMessage = string.Format(Recorder.R.WorkspaceRunMessageFormat, stepIndex + 1);
                    break;
                case ExecutionState.Error:
                    if (step != null)
                    {
                        step.IsRunning = false;
                        step.IsErrorState = true;
                    }

                    StatusBarMessage = string.Format(Recorder.R.WorkspaceErrorMessageFormat, (stepIndex + 1), errorMessage);
                    break;
                case ExecutionState.Success:
                default:
                    if (step != null)
                    {
                        step.IsRunning = false;
                    }
                    break;
            }
        }

        private void CompleteOpeningBrowser(ExecutionState runStatus)
        {
            if (this._isOpeningBrowser)
            {
                this._isOpeningBrowser = false;

                // The window stays hidden and web selection starts only when the browser opened
                // without error and the user had asked to select web content. Otherwise the
                // recorder window is shown again.
                if (runStatus == ExecutionState.Success && this._continueToWebSelection)
                {
                    // Checked again after the run, since a session may have failed to appear or a
                    // new run may have started.
                    if (InteractWebCommand.CanExecute(null) && m_WebSelector.IsAnyBelvenexSessionAvailable())
                    {
                        this._dialogService.StartWebSelectionOnUiThread(this);
                    }
                }
                else
                {
                    this._dialogService.SetWindowVisibility(true);
                }

                // Cleared on every completion so a later, unrelated run does not start web
                // selection.
                this._continueToWebSelection = false;
            }
        }

        #endregion
    }
}
