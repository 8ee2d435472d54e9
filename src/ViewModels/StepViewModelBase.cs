namespace BelveNex.Recorder.Core.ViewModels
{
    using BelveNex.Recorder.Core.Constructs;
    using BelveNex.Recorder.Core.Helpers;
    using BelveNex.Recorder.Core.Messages;
    using BelveNex.Recorder.Core.ViewModels.Base;
    using BelveNex.Utilities.v11;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Input;

    /// <summary>
    /// The base class for all the view models which represents task steps in the UI (control points/statement/application view, etc)
    /// </summary>
    public abstract class StepViewModelBase : AMViewModelBase, IDropable
    {
        protected readonly IExceptionManager ExceptionManager;
        private StepContentViewModelBase m_ContentContext;  //The contextual view model that contains the unique data pertaining to that step_type 
        private RelayCommand _deleteCommand;
        private bool m_IsRunning;
        private bool m_IsErrorState;

        protected StepViewModelBase(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager) : base(messenger)
        {
            ExceptionManager = exceptionManager ?? throw new ArgumentNullException("exceptionManager");
            PluginCoordinator = pluginCoordinator ?? throw new ArgumentNullException("pluginCoordinator");
            RecorderStepConstruct = new RecorderStepConstruct();
        }

        /// <summary>
        /// The label of this step.
        /// </summary>
        public string StepLabel
        {
            get
            {
                return RecorderStepConstruct.StepLabel;
            }
            set
            {
                // Ignores blank labels and labels that have not changed, so neither raises a
                // notification.
                if (RecorderStepConstruct.StepLabel != value && !string.IsNullOrWhiteSpace(value))
                {
                    RecorderStepConstruct.StepLabel = value;
                    RaisePropertyChanged("StepLabel", true);
                }
            }
        }

        /// <summary>
        /// Step types which do not have an executable equivalent should override this to control whether or not the context menu displays a "Run This Step" option.
        /// </summary>
        public virtual bool ShowRun
        {
            get { return true; }
        }

        /// <summary>
        /// Sets/gets the ViewModel which represents the unique portion (UI and data) of this step which contains the unique information for this step.
        /// This is similar to IStep.ProviderInfo, but this is a more generic, abstract binding wrapper type rather than forcing MVVM data binding to instances of AstractProvider.ProviderData
        /// </summary>
        public virtual StepContentViewModelBase ContentContext
        {
            get { return m_ContentContext; }
            protected set { m_ContentContext = value; RaisePropertyChanged("ContentContext"); }
        }

        /// <summary>
        /// Returns a readable/writeable recorderSteppConstruct which can be used to initialize the various fields of a step
        /// </summary>
        public RecorderStepConstruct RecorderStepConstruct { get; set; }

        public bool IsRunning
        {
            get { return m_IsRunning; }
            set { m_IsRunning = value; RaisePropertyChanged("IsRunning"); }
        }

        public bool IsErrorState
        {
            get { return m_IsErrorState; }
            set { m_IsErrorState = value; RaisePropertyChanged("IsErrorState"); }
        }

        /// <summary>
        /// Gets a reference to the recorder data provider
        /// </summary>
        public IRecorderPluginCoordinator PluginCoordinator { get; }

        /// <summary>
        /// Gets the XML representation of the given step.
        /// </summary>
        public virtual string AMLMarkup
        {
            get
            {
                try
                {
                    // Throws a null reference, which is caught below, when no ContentContext has
                    // been set. Any failure is reported and gives null markup.
                    return ContentContext.GetAMLMarkup(RecorderStepConstruct, false);
                }
                catch (Exception ex)
                {
                    ExceptionManager.HandleException("Belvenex Recorder 2022", ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the markup which is embedded in the action plan (to conserve space).
        /// </summary>
        public virtual string RunTimeAMLMarkup
        {
            get
            {
                try
                {
                    return ContentContext.GetAMLMarkup(RecorderStepConstruct, true);
                }
                catch (Exception ex)
                {
                    ExceptionManager.HandleException("Belvenex Recorder 2022", ex);
                    return null;
                }
            }
        }

        #region Command Properties
        public ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = new RelayCommand(DeleteCommandExecuted)); }
        }

        private void DeleteCommandExecuted()
        {
            // The step only asks for deletion. Whatever receives DeleteStepMessage removes it.
            MessengerInstance.Send<DeleteStepMessage>(new DeleteStepMessage { Step = this });
        }
        #endregion

        #region SerializeToString and DeserializeFromString
        internal void SetRecordStepConstructFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // Reverses ConvertPropertyBindingsToString. Doubled commas are first swapped for a
            // NUL character so the split happens only on the single-comma separators, and each NUL
            // then goes back to a comma.
            var propertyBindings = text.Replace(",,", "\0").Split(',').ToList();
            var properties = typeof(RecorderStepConstruct).GetProperties();
            foreach (var item in propertyBindings)
            {
                // Splits at the first equals sign only, so values that contain "=" stay whole. An
                // item with no "=" makes kvp[1] throw when its name matches a property.
                var kvp = item.Replace("\0", ",").Split(new[] { '=' }, 2);
                foreach (var property in properties)
                {
                    if (property.Name == kvp[0])
                    {
                        // empty string means Convert.ToString(property.GetValue(recorderStepConstruct, null)); was null, 
                        // so no need to set the property value
                        if (!string.IsNullOrEmpty(kvp[1]))
                        {
                            // Values are set as strings, so this works only for string-typed
                            // properties on RecorderStepConstruct.
                            property.SetValue(RecorderStepConstruct, kvp[1]);
                        }
                        break;
                    }
                }
            }
        }
        #endregion

        #region Validation Methods
        public virtual bool Validate()
        {
            //The default just calls our step content contexts Validate() if it isn't null
            //If there is some step level validation that must occur, override this.
            if (ContentContext != null)
            {
                return ContentContext.Validate();
            }
            return true;
        }
        #endregion

    }
}
