/*
 * Edits a step that reads items from a recorded control and stores them either in a variable or in
 * a dataset. LoadStep rebuilds binders from the original step AML and fills the properties.
 * Validate checks the name that the chosen storage mode needs. BuildInputTags writes the
 * properties back into binders, reusing loaded binders and their step parameters when editing.
 * Load and build share m_IncomingBinders, a map keyed by binder instance, and in variable mode a
 * create-variable step may be emitted ahead of the get-items step.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Core.Binders.Variable;
using BelveNex.Plugins.Dissection.Binders;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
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
    public class GetItemsViewModel : ControlInteractContentViewModelBase
    {
        private String m_DatasetName;
        /// <summary>
        /// Defaults to Dataset, so a new step stores into a dataset; LoadStep switches to Variable
        /// only when the saved dataset name is blank.
        /// </summary>
        private StoreVariableType m_StoreVariableType = StoreVariableType.Dataset;
        #region Error Handling Fields

        private bool m_IsVariableNameInvalid = false;
        private bool m_IsDatasetNameInvalid = false;

        #endregion


        public GetItemsViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager) : base(pluginCoordinator, messenger, helpManager)
        {

        }



        public StoreVariableType StoreVariableType
        {
            get { return m_StoreVariableType; }
            set
            {
                m_StoreVariableType = value;
                RaisePropertyChanged(nameof(StoreVariableType), true);
            }
        }

        public bool IsVariableNameInvalid
        {
            get
            {
                return m_IsVariableNameInvalid;
            }
            set
            {
                m_IsVariableNameInvalid = value;
                RaisePropertyChanged(nameof(IsVariableNameInvalid), false);
            }
        }

        public string DatasetName
        {
            get
            {
                return m_DatasetName;
            }
            set
            {
                m_DatasetName = value;
                RaisePropertyChanged(nameof(DatasetName), true);
            }
        }

        public bool IsDatasetNameInvalid
        {
            get
            {
                return m_IsDatasetNameInvalid;
            }
            set
            {
                m_IsDatasetNameInvalid = value;
                RaisePropertyChanged(nameof(IsDatasetNameInvalid), false);
            }
        }


        /// <summary>
        /// Clears earlier errors and both flags first, so switching storage mode never leaves the
        /// other mode's flag set. Only the name for the current mode is checked, and the result is
        /// true only when neither flag is set.
        /// </summary>
        internal override bool Validate()
        {
            ValidationErrors.Clear();
            IsVariableNameInvalid = false;
            IsDatasetNameInvalid = false;

            if (this.StoreVariableType == StoreVariableType.Variable)
            {
                IsVariableNameInvalid = string.IsNullOrWhiteSpace(VariableName);
                if (IsVariableNameInvalid)
                    ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifyVariable);
                else
                {
                    // As a side effect of validation, a valid variable name is registered in the
                    // coordinator's shared variable list, once per distinct name.
                    if (!PluginCoordinator.VariableList.Contains(VariableName))
                    {
                        PluginCoordinator.VariableList.Add(VariableName);
                    }
                }

            }
            else
            {
                IsDatasetNameInvalid = string.IsNullOrWhiteSpace(DatasetName);
                if (IsDatasetNameInvalid)
                    ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifyDataset);
            }


            return !IsVariableNameInvalid && !IsDatasetNameInvalid;
        }

        /// <summary>
        /// Returns the pairs in order: an optional create-variable pair first, then always the
        /// get-items pair.
        /// </summary>
        internal override IEnumerable<(AmlParam, IDataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam, IDataBinder)> newBinders = new List<(AmlParam, IDataBinder)>();

            if (this.StoreVariableType == StoreVariableType.Variable)
            {
                var variableBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is CreateVariableBinder) as CreateVariableBinder;
                // A create-variable step is emitted when the name is not yet in the shared
                // variable list, or when the loaded step already had a create-variable binder, so
                // an edited step keeps that binder.
                if (!PluginCoordinator.VariableList.Contains(VariableName) || variableBinder != null)
                {
                    ActivityInfo varInfo = PluginCoordinator.CreateVariableActivityInfo;
                    AmlParam varParam = AmPluginComponent.CreateParam(varInfo);
                    var varCtx = new Recorder.Core.GUIContext.ContextStub() { Info = varInfo };

                    // For runtime AML, or when nothing was loaded, a fresh binder saves into the
                    // new parameter. Otherwise the loaded step's own stored parameter is used, so
                    // the save goes into the existing step.
                    if (isRuntimeAml || variableBinder == null)
                    {
                        variableBinder = CreateBinder(varInfo) as CreateVariableBinder;
                    }
                    else
                    {
                        varParam = m_IncomingBinders[variableBinder].StepParam;
                    }

                    variableBinder.VariableName = this.VariableName;
                    variableBinder.Parameter = true;

                    variableBinder.Save(varParam, varCtx);

                    newBinders.Add((varParam, variableBinder));

                }

            }

            ActivityInfo info = PluginCoordinator.InteractivityGetItemsActivityInfo;  //Get the required information for the selected activity (like Context.GetItems)
            AmlParam param = AmPluginComponent.CreateParam(info);
            var ctx = new Recorder.Core.GUIContext.ContextStub() { Info = info };

            //Try to find the existing binder for this
            BamGetItemsBinder getItemsBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamGetItemsBinder) as BamGetItemsBinder;

            // Same reuse rule as for the variable binder: only an edit of a loaded step writes
            // into its stored parameter.
            if (isRuntimeAml || getItemsBinder == null)
            {
                getItemsBinder = CreateBinder(info) as BamGetItemsBinder;
            }
            else
            {
                param = m_IncomingBinders[getItemsBinder].StepParam;
            }

            if (this.StoreVariableType == StoreVariableType.Variable)
            {
                getItemsBinder.ResultVariable = this.VariableName;
                // In variable mode the dataset name is cleared, so the saved step names only the
                // variable; in dataset mode ResultVariable is left as the binder already holds it.
                getItemsBinder.ResultDataset = null;
            }
            else
            {
                getItemsBinder.ResultDataset = this.DatasetName;
            }

            getItemsBinder.WindowTitle = WindowTitle;
            // Each window filter is switched on only when its value is non-empty; for example, a
            // title of "Report" with an empty class and handle gives a title-only filter.
            getItemsBinder.IsFilteredByWindowTitle = !String.IsNullOrEmpty(WindowTitle);
            getItemsBinder.WindowClass = WindowClass;
            getItemsBinder.IsFilteredByWindowClass = !String.IsNullOrEmpty(WindowClass);
            getItemsBinder.WindowHandle = WindowHandle;
            getItemsBinder.IsFilteredByWindowHandle = !String.IsNullOrEmpty(WindowHandle);

            // The property list is rebuilt on every build, and ControlProperties must be non-null
            // or the loop throws. Null values become empty strings and each "%" is doubled, so
            // "50%" is saved as "50%%"; LoadStep halves them back.
            getItemsBinder.ObjectProperties.Clear();
            foreach (var prop in ControlProperties)
            {
                getItemsBinder.ObjectProperties.Add(new ObjectPropertyBinding(prop.Name, (prop.Value ?? string.Empty).Replace("%", "%%"), prop.IsEnabled));
            }

            getItemsBinder.Save(param, ctx);

            newBinders.Add((param, getItemsBinder));

            return newBinders;
        }

        /// <summary>
        /// Reads the original steps as a get-items step, optionally preceded by a create-variable
        /// step. Each recognised binder is loaded and registered in m_IncomingBinders with its
        /// parameter, version and enabled state, so BuildInputTags can later reuse it.
        /// </summary>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                Recorder.Core.GUIContext.ContextStub ctx = new Recorder.Core.GUIContext.ContextStub();
                
                int idx = 0;

                // With two or more steps, the first is taken as the variable step and the index
                // advances even if its binder is not a create-variable binder, so the get-items
                // step is read from index 1. With a single step, it is read from index 0.
                if (m_OriginalSteps.Count > 1)
                {
                    //Create Variable
                    AmlParam param = AmPluginComponent.CreateParam(m_OriginalSteps[idx].Aml);
                    var info = pluginCoordinator.GetActivityInfo(param);
                    ctx.Info = info;
                    IDataBinder binder = CreateBinder(info);
                    if (binder is CreateVariableBinder)
                    {
                        CreateVariableBinder variableBinder = (CreateVariableBinder)binder;
                        param.Activity = info;
                        param.ApplyActivityConstraints();
                        variableBinder.Load(param, ctx);
                        m_IncomingBinders.Add(variableBinder, new Constructs.TaskStepInfoConstruct() { StepParam = param, VersionID = m_OriginalSteps[idx].VersionId, Enabled = !m_OriginalSteps[idx].IsDisabled });

                        VariableName = variableBinder.VariableName;
                    }
                    idx++;
                }

                //Get Items
                AmlParam param2 = AmPluginComponent.CreateParam(m_OriginalSteps[idx].Aml);
                var info2 = pluginCoordinator.GetActivityInfo(param2);
                ctx.Info = info2;
                IDataBinder binder2 = CreateBinder(info2);
                if (binder2 is BamGetItemsBinder)
                {
                    BamGetItemsBinder getItemsBinder = (BamGetItemsBinder)binder2;
                    param2.Activity = info2;
                    param2.ApplyActivityConstraints();
                    getItemsBinder.Load(param2, ctx);
                    m_IncomingBinders.Add(getItemsBinder, new Constructs.TaskStepInfoConstruct() { StepParam = param2, VersionID = m_OriginalSteps[idx].VersionId, Enabled = !m_OriginalSteps[idx].IsDisabled });

                    //Populate properties from the saved aml
                    VariableName = getItemsBinder.ResultVariable;
                    // A blank dataset name means the step stored into a variable, so the mode
                    // switches to Variable; otherwise the mode keeps its current value.
                    DatasetName = getItemsBinder.ResultDataset;

                    if (string.IsNullOrWhiteSpace(DatasetName))
                    {
                        StoreVariableType = StoreVariableType.Variable;
                    }

                    // Replaces the property list with the saved properties, turning each "%%" back
                    // into "%" ("50%%" becomes "50%"); a null value stays null. ControlProperties
                    // must already be non-null.
                    ControlProperties.Clear();
                    foreach (var attr in getItemsBinder.ObjectProperties)
                    {
                        ControlProperties.Add(new AccessibleProperty(attr.Name, attr.Value?.Replace("%%", "%"), attr.IsEnabled));
                    }
                }
            }
        }
    }
}
