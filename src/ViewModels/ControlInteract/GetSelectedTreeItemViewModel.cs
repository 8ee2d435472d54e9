/*
 * Edits a recorded step that gets the selected tree item from a control and stores it in a
 * variable or a dataset. LoadStep turns one or two saved steps into binders and view-model
 * properties. BuildInputTags writes those properties back into AML parameters, and Validate checks
 * the target name. In variable mode a create-variable step can come before the main step: LoadStep
 * treats the first of two stored steps as that step, and BuildInputTags emits it first. Both
 * methods share m_IncomingBinders, which maps each loaded binder to its stored step so a later
 * build can update that step's parameter instead of a new one.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Core.Binders.Variable;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public class GetSelectedTreeItemViewModel : ControlInteractContentViewModelBase
    {
        #region Fields

        private string m_DatasetName;
        /// <summary>
        /// Variable mode is the default, so a new step stores its result in a variable unless the
        /// user picks a dataset.
        /// </summary>
        private StoreVariableType m_StoreVariableType = StoreVariableType.Variable;
        private bool m_IsVariableNameInvalid = false;
        private bool m_IsDatasetNameInvalid = false;

        #endregion

        #region Constructors

        public GetSelectedTreeItemViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
        }

        #endregion

        #region Properties

        public StoreVariableType StoreVariableType
        {
            get { return m_StoreVariableType; }
            set { m_StoreVariableType = value; RaisePropertyChanged(nameof(StoreVariableType), true); }
        }

        public bool IsVariableNameInvalid
        {
            get { return m_IsVariableNameInvalid; }
            set { m_IsVariableNameInvalid = value; RaisePropertyChanged(nameof(IsVariableNameInvalid), false); }
        }

        public string DatasetName
        {
            get { return m_DatasetName; }
            set { m_DatasetName = value; RaisePropertyChanged(nameof(DatasetName), true); }
        }

        public bool IsDatasetNameInvalid
        {
            get { return m_IsDatasetNameInvalid; }
            set { m_IsDatasetNameInvalid = value; RaisePropertyChanged(nameof(IsDatasetNameInvalid), false); }
        }

        #endregion
        
        #region Methods

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam amlParam, IDataBinder binder)> results = new List<(AmlParam amlParam, IDataBinder binder)>();

            // Create variable if used
            if (StoreVariableType == StoreVariableType.Variable)
            {
                // Finds the create-variable binder that LoadStep registered. It is null for a
                // freshly recorded step or when the first stored step was not a create-variable
                // step.
                var variableBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is CreateVariableBinder) as CreateVariableBinder;

                // A create-variable step is emitted when the coordinator does not yet know the
                // name, or when one was loaded and must be kept. Example: "x" is already in
                // VariableList and no binder was loaded, so only the main step is returned.
                // Validate adds the name to VariableList, so this outcome depends on whether
                // Validate ran first.
                if (!PluginCoordinator.VariableList.Contains(VariableName) || variableBinder != null)
                {
                    ActivityInfo variableInfo = PluginCoordinator.CreateVariableActivityInfo;
                    ContextStub variableContext = new ContextStub() { Info = variableInfo };

                    var variableParam = AmPluginComponent.CreateParam(variableInfo);

                    // Runtime AML, or no loaded binder, gets a new binder and a new param.
                    // Otherwise the loaded binder and its stored param are reused, so the existing
                    // step is overwritten rather than duplicated.
                    if (isRuntimeAml || variableBinder == null)
                    {
                        variableBinder = (CreateVariableBinder)CreateBinder(variableInfo);
                    }
                    else
                    {
                        variableParam = m_IncomingBinders[variableBinder].StepParam;
                    }

                    variableBinder.VariableName = VariableName;
                    variableBinder.Parameter = true;

                    // Writes the binder's values into the param before the pair is returned.
                    variableBinder.Save(variableParam, variableContext);
                    results.Add((variableParam, variableBinder));
                }
            }

            ActivityInfo activityInfo = PluginCoordinator.InteractivityGetSelectedTreeItemActivityInfo;
            ContextStub context = new ContextStub
            {
                Info = activityInfo
            };

            var activityParam = AmPluginComponent.CreateParam(activityInfo);
            var binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamGetSelectedTreeItemBinder) as BamGetSelectedTreeItemBinder;

            if (isRuntimeAml || binder == null)
            {
                binder = (BamGetSelectedTreeItemBinder)CreateBinder(activityInfo);
            }
            else
            {
                activityParam = m_IncomingBinders[binder].StepParam;
            }

            binder.WindowTitle = WindowTitle;
            // Each filter flag follows its value: a null or empty title, class or handle turns off
            // filtering on that attribute.
            binder.IsFilteredByWindowTitle = !string.IsNullOrEmpty(WindowTitle);
            binder.WindowClass = WindowClass;
            binder.IsFilteredByWindowClass = !string.IsNullOrEmpty(WindowClass);
            binder.WindowHandle = WindowHandle;
            binder.IsFilteredByWindowHandle = !string.IsNullOrEmpty(WindowHandle);

            // Cleared first so that repeated builds on a reused binder do not append the same
            // properties again.
            binder.ObjectProperties.Clear();
            foreach (var property in ControlProperties)
            {
                // A null value becomes empty, and "%" is doubled (for example "50%" is saved as
                // "50%%"). LoadStep halves it again.
                binder.ObjectProperties.Add(new Plugins.Dissection.Binders.ObjectPropertyBinding(property.Name, (property.Value ?? string.Empty).Replace("%", "%%"), property.IsEnabled));
            }

            // Store result to variable / dataset
            if (StoreVariableType == StoreVariableType.Variable)
            {
                binder.ResultVariable = VariableName;
                // Clears any dataset so that a loaded dataset step switched to variable mode does
                // not reload as a dataset, since LoadStep picks dataset mode whenever
                // ResultDataset is non-empty.
                binder.ResultDataset = null;
            }
            else
            {
                binder.ResultDataset = DatasetName;
            }

            // Save
            binder.Save(activityParam, context);
            // The main step always comes last, after the optional create-variable step.
            results.Add((activityParam, binder));

            return results;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // With no stored steps nothing is loaded, and the properties keep their defaults.
            if (m_OriginalSteps.Count > 0)
            {
                ContextStub context = new ContextStub();

                int position = 0;
                // Likely create variable
                if (m_OriginalSteps.Count > 1)
                {
                    var activityParam = AmPluginComponent.CreateParam(m_OriginalSteps[position].Aml);
                    var activityInfo = pluginCoordinator.GetActivityInfo(activityParam);
                    context.Info = activityInfo;

                    var binder = CreateBinder(activityInfo);
                    if (binder is CreateVariableBinder)
                    {
                        var castedBinder = (CreateVariableBinder)binder;
                        activityParam.Activity = activityInfo;
                        activityParam.ApplyActivityConstraints();
                        castedBinder.Load(activityParam, context);
                        // Registering the binder with its param, version and enabled state lets
                        // BuildInputTags find it and update this step.
                        m_IncomingBinders.Add(castedBinder, new TaskStepInfoConstruct() { StepParam = activityParam, VersionID = m_OriginalSteps[position].VersionId, Enabled = !m_OriginalSteps[position].IsDisabled });
                        // This name can be replaced below by the main step's ResultVariable.
                        VariableName = castedBinder.VariableName;
                    }

                    position++;
                }

                var mainStepParam = AmPluginComponent.CreateParam(m_OriginalSteps[position].Aml);

                var mainStepInfo = pluginCoordinator.GetActivityInfo(mainStepParam);
                context.Info = mainStepInfo;

                var mainStepBinder = CreateBinder(mainStepInfo);
                // If the main step is not a tree-item binder, only the optional variable step is
                // loaded.
                if (mainStepBinder is BamGetSelectedTreeItemBinder)
                {
                    var castedBinder = (BamGetSelectedTreeItemBinder)mainStepBinder;
                    mainStepParam.Activity = mainStepInfo;
                    mainStepParam.ApplyActivityConstraints();

                    castedBinder.Load(mainStepParam, context);
                    m_IncomingBinders.Add(castedBinder, new TaskStepInfoConstruct() { StepParam = mainStepParam, VersionID = m_OriginalSteps[position].VersionId, Enabled = !m_OriginalSteps[position].IsDisabled });

                    ControlProperties.Clear();
                    foreach (var property in castedBinder.ObjectProperties)
                    {
                        // Reverses the doubling done on save, so "50%%" becomes "50%". A null
                        // value stays null.
                        ControlProperties.Add(new AccessibleProperty(property.Name, property.Value?.Replace("%%", "%"), property.IsEnabled));
                    }

                    // A non-empty dataset name selects dataset mode. Otherwise variable mode uses
                    // ResultVariable, which overrides the name taken from the create-variable
                    // step.
                    if (!string.IsNullOrEmpty(castedBinder.ResultDataset))
                    {
                        StoreVariableType = StoreVariableType.Dataset;
                        DatasetName = castedBinder.ResultDataset;
                    }
                    else
                    {
                        StoreVariableType = StoreVariableType.Variable;
                        VariableName = castedBinder.ResultVariable;
                    }
                }
            }
        }

        internal override bool Validate()
        {
            // Errors and both flags are reset on every call, so results from an earlier mode do
            // not linger.
            ValidationErrors.Clear();
            IsVariableNameInvalid = false;
            IsDatasetNameInvalid = false;

            if (StoreVariableType == StoreVariableType.Variable)
            {
                // Whitespace-only names count as missing.
                IsVariableNameInvalid = string.IsNullOrWhiteSpace(VariableName);
                if (IsVariableNameInvalid)
                    ValidationErrors.Add(BelveNex.Resources.Recorder.Recorder.R.SpecifyVariable);
                else
                {
                    if (!PluginCoordinator.VariableList.Contains(VariableName))
                    {
                        // Registering a valid name makes later BuildInputTags calls skip the
                        // create-variable step unless one was loaded.
                        PluginCoordinator.VariableList.Add(VariableName);
                    }
                }
            }
            else
            {
                IsDatasetNameInvalid = string.IsNullOrWhiteSpace(DatasetName);
                if (IsDatasetNameInvalid)
                    ValidationErrors.Add(BelveNex.Resources.Recorder.Recorder.R.SpecifyDataset);
            }

            // The inactive mode's flag was reset to false, so only the active mode decides the
            // result.
            return !IsVariableNameInvalid && !IsDatasetNameInvalid;
        }
        #endregion
    }
}
