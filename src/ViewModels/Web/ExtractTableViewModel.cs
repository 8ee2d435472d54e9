using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    /// <summary>
    /// View model for defining the extract table settings for the in-built browser.
    /// </summary>
    public class ExtractTableViewModel : WebDocumentContentViewModelBase
    {
        #region Constructor
        /// <summary>
        /// Initialize an instance of <see cref="ExtractTableViewModel"/>
        /// </summary>
        /// <param name="webDocumentViewModel"><see cref="WebDocumentViewModel"/> handling extract table action.</param>
        /// <param name="webSelector"><see cref="IWebSelector"/> view that hosts this content viewmodel.</param>
        /// <param name="pluginCoordinator"><see cref="IRecorderPluginCoordinator"/> instance.</param>
        /// <param name="messenger"><see cref="IMessenger"/> instance.</param>
        /// <param name="helpManager"><see cref="IHelpManager"/> instance.</param>
        public ExtractTableViewModel(WebDocumentViewModel webDocumentViewModel, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(webDocumentViewModel, webSelector, pluginCoordinator, messenger, helpManager) { }
        #endregion

        #region Properties

        /// <summary>
        /// Holds the name under which the extracted table is stored; it is copied onto the binder
        /// as DatasetName when the step is built.
        /// </summary>
        private string m_DatasetName;
        /// <summary>
        /// Gets or sets the name to store the extract table result set.
        /// </summary>
        public string DatasetName
        {
            get { return m_DatasetName; }
            set
            {
                m_DatasetName = value;
                RaisePropertyChanged(nameof(DatasetName), true);
            }
        }

        private bool m_IsDatasetNameInvalid = false;
        /// <summary>
        /// Gets or sets whether the <see cref="DatasetName"/> is invalid.
        /// </summary>
        public bool IsDatasetNameInvalid
        {
            get { return m_IsDatasetNameInvalid; }
            set
            {
                m_IsDatasetNameInvalid = value;
                RaisePropertyChanged(nameof(IsDatasetNameInvalid));
            }
        }

        private RelayCommand m_ValidateDatasetNameCommand;
        /// <summary>
        /// Gets <see cref="ICommand"/> to validate the given dataset name.
        /// </summary>
        public ICommand ValidateDatasetNameCommand
        {
            get
            {
                if (m_ValidateDatasetNameCommand == null)
                {
                    m_ValidateDatasetNameCommand = new RelayCommand(ValidateDatasetNameCommandExecuted);
                }
                return m_ValidateDatasetNameCommand;
            }
        }
        /// <summary>
        /// Executes when <see cref="ValidateDatasetNameCommand"/> is executed.
        /// </summary>
        void ValidateDatasetNameCommandExecuted() => Validate();

        #endregion

        #region Methods

        /// <summary>
        /// Validates selections made in the <see cref="WebDocumentContentViewModelBase"/> and lists errors, if any.
        /// </summary>
        /// <returns>True is everything is valid; false otherwise.</returns>
        internal override bool Validate()
        {
            ValidationErrors.Clear();

            // The flag is cleared first so that a name corrected since the last run no longer
            // shows as invalid, even though the next line sets the flag again.
            IsDatasetNameInvalid = false;

            // Whitespace-only names count as missing, so a name like "   " fails as well as null
            // or empty.
            IsDatasetNameInvalid = string.IsNullOrWhiteSpace(DatasetName);
            if (IsDatasetNameInvalid)
                ValidationErrors.Add(BelveNex.Resources.Recorder.Recorder.R.SpecifyDataset);

            return !IsDatasetNameInvalid;
        }

        /// <summary>
        /// Builds the parameters required to perform action execution on a runtime sandbox amp.
        /// </summary>
        /// <returns>Required parameters to perform action execution on a runtime sandbox amp.</returns>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            // Starts from the session tags and appends this step's parameter and binder last, so
            // the extract step follows any session setup it depends on.
            var tags = GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = PluginCoordinator.WebExtractTableActivityInfo;
            var context = new ContextStub { Info = info };
            var param = AmPluginComponent.CreateParam(info);

            // Reuses the binder loaded by LoadStep when editing an existing step, so the saved
            // step keeps its original parameter.
            var binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is ExtractTableBinder) as ExtractTableBinder;

            //Create a new binder if we are entering this loop as part of runtime AML creation
            //Or if the incoming binder is null
            if (isRuntimeAml || binder == null)
            {
                // A runtime build always gets a fresh binder and parameter, so the loaded step's
                // stored parameter is never written during a runtime build.
                binder = CreateBinder(info) as ExtractTableBinder;
            }
            else
            {
                // When editing, the loaded step's parameter is saved over instead of the new one,
                // which keeps the step's identity.
                param = m_IncomingBinders[binder].StepParam;
            }

            // When the selected element sits in a parent table, the binder is populated from that
            // table rather than from the element itself, so the whole table is targeted.
            if (m_WebDocumentViewModel.BrowserBinderObject.IsParentTableAvailable)
            {
                m_WebDocumentViewModel.BrowserBinderObject.ParentTable.PopulateBinderForAMLCreation(binder);
            }
            else
            {
                m_WebDocumentViewModel.BrowserBinderObject.PopulateBinderForAMLCreation(binder);
            }

            binder.SessionName = WebSessionName;
            binder.DatasetName = DatasetName;

            // Save runs after the session and dataset name are set; assigning them afterwards
            // would leave them out of the parameter.
            binder.Save(param, context);
            tags.Add((param, binder));

            return tags;
        }

        /// <summary>
        /// Loads a given extract table step.
        /// </summary>
        /// <param name="pluginCoordinator">Instance of <see cref="IRecorderPluginCoordinator"/> to interact with plugins.</param>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // With no original step there is nothing to load, but the session is still registered
            // below.
            if (m_OriginalSteps.Count > 0)
            {
                //Create context 
                var context = new ContextStub();

                //Create the parameter
                var param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);

                // Get activity info for parameter.
                var info = pluginCoordinator.GetActivityInfo(param);


                context.Info = info;


                // Create binder.
                var binder = CreateBinder(info);
                // The binder is only loaded and recorded when the activity resolves to an extract
                // table binder; otherwise the step's fields keep their defaults.
                if (binder is ExtractTableBinder extractTableBinder)
                {
                    //Load the binder
                    param.Activity = info;
                    param.ApplyActivityConstraints();
                    extractTableBinder.Load(param, context);
                    m_IncomingBinders.Add(extractTableBinder, new Constructs.TaskStepInfoConstruct()
                    {
                        StepParam = param,
                        VersionID = m_OriginalSteps[0].VersionId,
                        Enabled = !m_OriginalSteps[0].IsDisabled
                    });
                    WebSessionName = extractTableBinder.SessionName;
                    DatasetName = extractTableBinder.DatasetName;
                }
            }

            // Runs whether or not a step was loaded, so new and edited steps both join the
            // selector's session list.
            WebSelector.AddSession(this);
        }
        #endregion
    }
}
