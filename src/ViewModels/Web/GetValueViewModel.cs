/*
 * Edits a get-value web step that reads an attribute from a page element into either a variable or
 * a dataset. In variable mode, BuildInputTags may emit a create-variable step before the get step,
 * and LoadStep reads the same pair back. LoadStep treats the first step as the variable step only
 * when more than one step is stored. Validate checks the target name for the chosen mode and, for
 * variables, adds the name to the coordinator's VariableList. BuildInputTags then consults that
 * list to decide whether a create-variable step is needed. Both loaded binders are kept in
 * m_IncomingBinders so a later build saves back into their original parameters.
 */
namespace BelveNex.Recorder.Core.ViewModels.Web
{
    using BelveNex.Plugins;
    using BelveNex.Plugins.Core.Binders.Variable;
    using BelveNex.Plugins.Dissection;
    using BrowserSelenium = BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
    using BelveNex.Recorder.Core;
    using BelveNex.Recorder.Core.Constructs;
    using BelveNex.Recorder.Core.GUIContext;
    using BelveNex.Recorder.Core.Helpers;
    using BelveNex.Utilities.v11;
    using GalaSoft.MvvmLight.Messaging;
    using System.Collections.Generic;
    using System.Linq;
    using R = Resources.Recorder;

    /// <summary>
    ///     ViewModel - Web - Get Value
    /// </summary>
    public class GetValueViewModel : WebDocumentContentViewModelBase
    {
        #region Fields

        /// <summary>
        /// Used only when StoreVariableType is Dataset; Validate rejects a null or whitespace value
        /// in that mode.
        /// </summary>
        private string m_DatasetName;

        /// <summary>
        /// Defaults to the element's text and is passed to the get binder unchanged.
        /// </summary>
        private HtmlAttributeType m_AttributeType = HtmlAttributeType.Text;

        /// <summary>
        /// Reset at the start of each Validate and set there only in variable mode.
        /// </summary>
        private bool m_IsVariableNameInvalid = false;

        /// <summary>
        /// Reset at the start of each Validate and set there only in dataset mode.
        /// </summary>
        private bool m_IsDatasetNameInvalid = false;

        /// <summary>
        /// Defaults to Variable. Validate and BuildInputTags branch on it, and LoadStep sets it
        /// from the get binder's SingleMatch flag.
        /// </summary>
        private StoreVariableType m_StoreVariableType = StoreVariableType.Variable;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetValueViewModel" /> class.
        /// </summary>
        /// <param name="webDocumentViewModel">The wed document view model.</param>
        /// <param name="webSelector">The wed context view model.</param>
        /// <param name="pluginCoordinator">The plugin coordinator.</param>
        /// <param name="messenger">The messenger.</param>
        public GetValueViewModel(
            WebDocumentViewModel webDocumentViewModel,
            IWebSelector webSelector,
            IRecorderPluginCoordinator pluginCoordinator,
            IMessenger messenger,
            IHelpManager helpManager)
            : base(webDocumentViewModel, webSelector, pluginCoordinator, messenger, helpManager)
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        ///     Gets or sets whether the value is stored in a variable or in a dataset.
        /// </summary>
        /// <value>
        ///     The kind of storage for the value.
        /// </value>
        public StoreVariableType StoreVariableType
        {
            get => this.m_StoreVariableType;

            set
            {
                this.m_StoreVariableType = value;
                // Raised on every set, including the assignment made by LoadStep.
                this.RaisePropertyChanged(nameof(this.StoreVariableType));
            }
        }

        /// <summary>
        ///     Gets or sets the name of the result dataset.
        /// </summary>
        /// <value>
        ///     The name of the result dataset.
        /// </value>
        public string DatasetName
        {
            get => this.m_DatasetName;

            set
            {
                this.m_DatasetName = value;
                this.RaisePropertyChanged(nameof(this.DatasetName));
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the input model variable name is invalid.
        /// </summary>
        public bool IsVariableNameInvalid
        {
            get => this.m_IsVariableNameInvalid;

            set
            {
                this.m_IsVariableNameInvalid = value;
                this.RaisePropertyChanged(nameof(this.IsVariableNameInvalid), false);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the input dataset name is invalid.
        /// </summary>
        public bool IsDatasetNameInvalid
        {
            get => this.m_IsDatasetNameInvalid;

            set
            {
                this.m_IsDatasetNameInvalid = value;
                this.RaisePropertyChanged(nameof(this.IsDatasetNameInvalid), false);
            }
        }

        /// <summary>
        /// Gets or sets which HTML attribute to get.
        /// </summary>
        public HtmlAttributeType AttributeType
        {
            get => this.m_AttributeType;

            set
            {
                this.m_AttributeType = value;
                this.RaisePropertyChanged(nameof(this.AttributeType), false);
            }
        }

        #endregion Public Properties

        #region Methods

        internal override bool Validate()
        {
            // Both flags are cleared first, so switching modes does not leave the other mode's
            // error flag set.
            this.ValidationErrors.Clear();
            this.IsVariableNameInvalid = false;
            this.IsDatasetNameInvalid = false;

            if (this.StoreVariableType == StoreVariableType.Variable)
            {
                // Whitespace-only names count as missing. A valid name that is not yet known is
                // added to the shared VariableList below, so this validation changes state that
                // BuildInputTags reads.
                this.IsVariableNameInvalid =  string.IsNullOrWhiteSpace(this.VariableName);

                if (this.IsVariableNameInvalid)
                    this.ValidationErrors.Add(R.Recorder.R.SpecifyVariable);
                else if (!this.PluginCoordinator.VariableList.Contains(this.VariableName))
                { this.PluginCoordinator.VariableList.Add(this.VariableName); }
            }
            else
            {
                // In dataset mode only the dataset name is checked, and VariableList is left
                // alone.
                this.IsDatasetNameInvalid = string.IsNullOrWhiteSpace(this.DatasetName);

                if (this.IsDatasetNameInvalid)
                    this.ValidationErrors.Add(R.Recorder.R.SpecifyDataset);
            }

            // Only the active mode's flag can be true at this point, so the result reflects just
            // that mode's check.
            return !this.IsVariableNameInvalid && !this.IsDatasetNameInvalid;
        }

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var constructs = this.GetStartingSessionTagCollection(isRuntimeAml).ToList();

            if (this.StoreVariableType == StoreVariableType.Variable)
            {
                // Non-null only when LoadStep recorded a create-variable step.
                CreateVariableBinder variableBinder = (CreateVariableBinder)this.m_IncomingBinders.Keys.FirstOrDefault(b => b is CreateVariableBinder);

                // A create-variable step is emitted when the name is missing from VariableList, or
                // when one was loaded, in which case it is rewritten with the current name. Since
                // Validate adds valid names to the list, a new step validated first with a fresh
                // name emits no create-variable step.
                if (!this.PluginCoordinator.VariableList.Contains(this.VariableName) || variableBinder != null)
                {
                    var info = this.PluginCoordinator.CreateVariableActivityInfo;
                    var param = info.CreateParam();
                    var context = new ContextStub { Info = info };

                    // Runtime output and new steps get a fresh binder and param. Otherwise the
                    // loaded binder is saved back into its original parameter.
                    if (isRuntimeAml || variableBinder == null)
                    {
                        variableBinder = (CreateVariableBinder)this.CreateBinder(info);
                    }
                    else
                    {
                        param = this.m_IncomingBinders[variableBinder].StepParam;
                    }

                    // Overwrites whatever name a loaded binder held, so a renamed variable is
                    // written back.
                    variableBinder.VariableName = this.VariableName;
                    variableBinder.Parameter = true;
                    variableBinder.Save(param, context);
                    constructs.Add((param, variableBinder));
                }
            }

            // The get step is always emitted and is appended after any create-variable step.
            var info1 = this.PluginCoordinator.WebGetValueActivityInfo;
            var context1 = new ContextStub { Info = info1 };
            var param1 = info1.CreateParam();

            // Non-null only when LoadStep recorded a get binder; the type filter means the cast
            // cannot fail.
            var binder = (BrowserSelenium.GetBinder)this.m_IncomingBinders.Keys.FirstOrDefault(b => b is BrowserSelenium.GetBinder);

            if (isRuntimeAml || binder == null)
            {
                binder = (BrowserSelenium.GetBinder)this.CreateBinder(info1);
            }
            else
            {
                param1 = this.m_IncomingBinders[binder].StepParam;
            }

            // Runs before the assignments below, so any of these settings that it also sets are
            // overwritten by the view model's choices.
            this.m_WebDocumentViewModel.BrowserBinderObject.PopulateBinderForAMLCreation(binder);

            // Variable mode turns SingleMatch on and writes ResultVariable; dataset mode turns it
            // off and writes ResultDataset. LoadStep reverses this through SingleMatch.
            if (this.StoreVariableType == StoreVariableType.Variable)
            {
                binder.SingleMatch = true;
                binder.ResultVariable = this.VariableName;
            }
            else
            {
                binder.SingleMatch = false;
                binder.ResultDataset = this.DatasetName;
            }

            binder.SessionName = this.WebSessionName;
            binder.AttributeType = this.AttributeType;

            // Called last so every assignment above is in place when the binder is saved into
            // param1.
            binder.Save(param1, context1);
            constructs.Add((param1, binder));

            return constructs;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // With no stored steps, nothing is loaded and the session is not registered.
            if (this.m_OriginalSteps.Count > 0)
            {
                ContextStub context = new ContextStub();
                int currentStep = 0;

                // Get the variable creation Binder
                if (this.m_OriginalSteps.Count > 1)
                {
                    // With two or more steps, index 0 is tried as a create-variable step.
                    // currentStep advances either way, so the get step comes from index 1 even if
                    // index 0 was something else. Example: two steps load both binders; one step
                    // loads only the get step from index 0.
                    AmlParam variableParam = this.m_OriginalSteps[currentStep].Aml.CreateParam();
                    ActivityInfo variableInfo = pluginCoordinator.GetActivityInfo(variableParam);
                    context.Info = variableInfo;
                    IDataBinder variableBinder = this.CreateBinder(variableInfo);

                    if (variableBinder is CreateVariableBinder)
                    {
                        CreateVariableBinder createVariableBinder = (CreateVariableBinder)variableBinder;
                        variableParam.Activity = variableInfo;
                        variableParam.ApplyActivityConstraints();
                        createVariableBinder.Load(variableParam, context);

                        this.m_IncomingBinders.Add(
                            createVariableBinder,
                            new TaskStepInfoConstruct
                            {
                                StepParam = variableParam,
                                VersionID = this.m_OriginalSteps[currentStep].VersionId,
                                Enabled = !this.m_OriginalSteps[currentStep].IsDisabled
                            });

                        // Replaced below by the get binder's ResultVariable when that binder is in
                        // single-match mode.
                        this.VariableName = createVariableBinder.VariableName;
                    }

                    currentStep++;
                }

                // Get the Tag Binder
                AmlParam tagParam = this.m_OriginalSteps[currentStep].Aml.CreateParam();
                ActivityInfo tagInfo = pluginCoordinator.GetActivityInfo(tagParam);
                context.Info = tagInfo;
                // Steps after currentStep are never read.
                IDataBinder tagBinder = this.CreateBinder(tagInfo);

                // If this does not yield a get binder, the storage mode, names, session and
                // attribute keep their previous values.
                if (tagBinder is BrowserSelenium.GetBinder browserBinder)
                {
                    tagParam.Activity = tagInfo;
                    tagParam.ApplyActivityConstraints();
                    browserBinder.Load(tagParam, context);

                    this.m_IncomingBinders.Add(
                        browserBinder,
                        new TaskStepInfoConstruct
                        {
                            StepParam = tagParam,
                            VersionID = this.m_OriginalSteps[currentStep].VersionId,
                            Enabled = !this.m_OriginalSteps[currentStep].IsDisabled
                        });

                    // SingleMatch decides the mode: true restores a variable target, false
                    // restores a dataset target.
                    if (browserBinder.SingleMatch)
                    {
                        this.StoreVariableType = StoreVariableType.Variable;
                        this.VariableName = browserBinder.ResultVariable;
                    }
                    else
                    {
                        this.StoreVariableType = StoreVariableType.Dataset;
                        this.DatasetName = browserBinder.ResultDataset;
                    }

                    this.WebSessionName = browserBinder.SessionName;
                    this.AttributeType = browserBinder.AttributeType;
                }

                // Reached whenever at least one step exists, even if neither binder was
                // recognised.
                this.WebSelector.AddSession(this);
            }
        }

        #endregion Methods
    }
}
