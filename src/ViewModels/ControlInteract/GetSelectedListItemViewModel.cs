/*
 * Builds and reloads the recorder steps that read the selected item or items of a list control and
 * store them either in a variable or in a dataset. LoadStep reads the saved steps: an optional
 * create-variable step at index 0, then the get-selected-item step. It fills the view-model
 * properties and records each binder with its step parameter in m_IncomingBinders. BuildInputTags
 * runs the other way. It reuses those binders and parameters unless runtime AML is requested, and
 * emits the steps in the same order. The selection mode and the storage type are coupled: when
 * neither name has been typed yet, choosing All defaults to a dataset and choosing First or Last
 * defaults to a variable. Validate checks only the name that the current storage type needs.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Core.Binders;
using BelveNex.Plugins.Core.Binders.Variable;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BelveNex.Recorder.Core.Messages;
using BelveNex.Resources.Recorder.Recorder;
using BelveNex.Utilities.UI;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public class GetSelectedListItemViewModel : ControlInteractContentViewModelBase
    {
        private string m_DatasetName;
        /// <summary>
        /// The defaults First and Variable match the pairing that the mode setter chooses when no
        /// name has been entered.
        /// </summary>
        private SelectListItemWithTextSelectionMode m_SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.First;
        private StoreVariableType m_StoreVariableType = StoreVariableType.Variable;
        private bool m_IsVariableNameInvalid = false;
        private bool m_IsDatasetNameInvalid = false;
        /// <summary>
        /// Expression text for the First and Last modes is kept apart from the text for All, so
        /// switching modes does not overwrite the other mode's text.
        /// </summary>
        private string m_FirstAndLastSelectedText = string.Empty;
        private string m_AllSelectedText = string.Empty;

        public GetSelectedListItemViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager) : base(pluginCoordinator, messenger, helpManager)
        {

        }

        #region Public Properties



        /// <summary>
        /// Changing the mode can also change StoreVariableType, but only while both VariableName
        /// and DatasetName are blank. For example, picking All on a fresh step switches to Dataset,
        /// and picking First afterwards switches back to Variable. Once either name is set, the
        /// user's storage choice is left alone.
        /// </summary>
        public SelectListItemWithTextSelectionMode SelectListItemWithTextSelectionMode
        {
            get { return m_SelectListItemWithTextSelectionMode; }
            set
            {
                m_SelectListItemWithTextSelectionMode = value;
                if (m_SelectListItemWithTextSelectionMode == SelectListItemWithTextSelectionMode.All)
                {
                    // A name already entered means the user has committed to a storage type, so
                    // the automatic switch is skipped.
                    if (string.IsNullOrWhiteSpace(VariableName) && string.IsNullOrWhiteSpace(DatasetName))
                    {
                        StoreVariableType = StoreVariableType.Dataset;
                        RaisePropertyChanged(nameof(StoreVariableType));
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(VariableName) && string.IsNullOrWhiteSpace(DatasetName))
                    {
                        StoreVariableType = StoreVariableType.Variable;
                        RaisePropertyChanged(nameof(StoreVariableType));
                    }
                }

                RaisePropertyChanged(nameof(SelectListItemWithTextSelectionMode));
            }
        }


        public StoreVariableType StoreVariableType
        {
            get { return m_StoreVariableType; }
            set
            {
                m_StoreVariableType = value;
                RaisePropertyChanged(nameof(StoreVariableType));
            }
        }

        public bool IsVariableNameInvalid
        {
            get { return m_IsVariableNameInvalid; }
            set
            {
                m_IsVariableNameInvalid = value;
                RaisePropertyChanged(nameof(IsVariableNameInvalid), false);
            }
        }

        public string DatasetName
        {
            get { return m_DatasetName; }
            set
            {
                m_DatasetName = value;
                RaisePropertyChanged(nameof(DatasetName));
            }
        }

        public bool IsDatasetNameInvalid
        {
            get { return m_IsDatasetNameInvalid; }
            set
            {
                m_IsDatasetNameInvalid = value;
                RaisePropertyChanged(nameof(IsDatasetNameInvalid), false);
            }
        }

        public string FirstAndLastSelectedText
        {
            get { return m_FirstAndLastSelectedText; }
            set
            {
                m_FirstAndLastSelectedText = value;
                RaisePropertyChanged(nameof(FirstAndLastSelectedText), false);
            }
        }

        public string AllSelectedText
        {
            get { return m_AllSelectedText; }
            set
            {
                m_AllSelectedText = value;
                RaisePropertyChanged(nameof(AllSelectedText), false);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the steps in execution order: an optional create-variable step, then the
        /// get-selected-list-item step. Each step is a parameter paired with the binder that saved
        /// into it. When isRuntimeAml is true, fresh binders and parameters are always built.
        /// Otherwise the binders loaded by LoadStep and their stored StepParam objects are updated
        /// in place.
        /// </summary>
        internal override IEnumerable<(AmlParam, IDataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var inputTags = new List<ValueTuple<AmlParam, IDataBinder>>();

            if (StoreVariableType == StoreVariableType.Variable)
            { //create step to create variable
                CreateVariableBinder binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is CreateVariableBinder) as CreateVariableBinder;
                // The create step is emitted when the variable is not yet known to the
                // coordinator, or when one was loaded from the saved steps, so that an existing
                // create step is kept. If Validate has already added the name to VariableList,
                // this holds only when a create-variable binder was loaded.
                if (!PluginCoordinator.VariableList.Contains(VariableName) || binder != null)
                {
                    ActivityInfo createVarInfo = PluginCoordinator.CreateVariableActivityInfo;
                    ContextStub context = new ContextStub { Info = createVarInfo };
                    AmlParam param = AmPluginComponent.CreateParam(createVarInfo);
                    // A fresh binder keeps the freshly created param. A reused binder writes back
                    // into the parameter it was loaded from.
                    if (isRuntimeAml || binder == null)
                    {
                        binder = (CreateVariableBinder)CreateBinder(createVarInfo);
                    }
                    else
                    {
                        param = m_IncomingBinders[binder].StepParam;
                    }

                    binder.VariableName = VariableName;
                    binder.Parameter = true;
                    binder.Save(param, context);
                    inputTags.Add((param, binder));
                }
            }

            ActivityInfo actInfo = PluginCoordinator.InteractivityGetSelectedListItemActivityInfo;
            var info = new ContextStub { Info = actInfo };

            AmlParam aml = AmPluginComponent.CreateParam(actInfo);
            BamGetSelectedListItemBinder getSelectedListBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamGetSelectedListItemBinder) as BamGetSelectedListItemBinder;
            if (isRuntimeAml || getSelectedListBinder == null)
            {
                getSelectedListBinder = (BamGetSelectedListItemBinder)CreateBinder(actInfo);
            }
            else
            {
                // Both result keys are removed from the reused parameter before Save, so that a
                // target left over from an earlier storage type is not kept next to the one
                // written now.
                aml = m_IncomingBinders[getSelectedListBinder].StepParam;
                if (aml.Has("RESULTDATASET"))
                {
                    aml.Unset("RESULTDATASET");
                }
                if (aml.Has("RESULTVARIABLE"))
                {
                    aml.Unset("RESULTVARIABLE");
                }
            }


            getSelectedListBinder.WindowTitle = WindowTitle;
            // Each window filter is switched on only when its value is non-empty. A blank title,
            // class or handle therefore does not narrow the search.
            getSelectedListBinder.IsFilteredByWindowTitle = !string.IsNullOrEmpty(WindowTitle);
            getSelectedListBinder.WindowClass = WindowClass;
            getSelectedListBinder.IsFilteredByWindowClass = !string.IsNullOrEmpty(WindowClass);
            getSelectedListBinder.WindowHandle = WindowHandle;
            getSelectedListBinder.IsFilteredByWindowHandle = !string.IsNullOrEmpty(WindowHandle);
            // The property list is rebuilt from ControlProperties on every build, so properties
            // removed in the UI do not linger in a reused binder.
            getSelectedListBinder.ObjectProperties.Clear();


            // The three UI modes map one-to-one onto query modes. A value outside them leaves the
            // binder's existing QueryMode unchanged.
            switch (SelectListItemWithTextSelectionMode)
            {
                case SelectListItemWithTextSelectionMode.First:
                    getSelectedListBinder.QueryMode = ListItemQueryMode.First;
                    break;
                case SelectListItemWithTextSelectionMode.Last:
                    getSelectedListBinder.QueryMode = ListItemQueryMode.Last;
                    break;
                case SelectListItemWithTextSelectionMode.All:
                    getSelectedListBinder.QueryMode = ListItemQueryMode.All;
                    break;
            }
            // A variable receives only the selected column, while a dataset receives all columns.
            // LoadStep restores the storage type from whether RESULTDATASET is present, so these
            // branches and that check must stay in step.
            if (StoreVariableType == StoreVariableType.Variable)
            {
                getSelectedListBinder.Columns = ListItemQueryColumns.Selected;
                getSelectedListBinder.ResultVariable = VariableName;
                getSelectedListBinder.ResultDataset = null;
            }
            else
            {
                getSelectedListBinder.Columns = ListItemQueryColumns.All;
                getSelectedListBinder.ResultDataset = DatasetName;
            }
            foreach (var accessibleProperty in ControlProperties)
            {
                // Null values are saved as empty strings, and each percent sign is doubled. For
                // example, "50%" is saved as "50%%", and LoadStep collapses "%%" back to "%", so
                // the value round-trips.
                getSelectedListBinder.ObjectProperties.Add(new ObjectPropertyBinding(accessibleProperty.Name, (accessibleProperty.Value ?? string.Empty).Replace("%", "%%"), accessibleProperty.IsEnabled));
            }
            getSelectedListBinder.Save(aml, info);
            inputTags.Add((aml, getSelectedListBinder));
            return inputTags;
        }

        /// <summary>
        /// Opens the expression builder on the text that belongs to the current mode. A null or
        /// empty result leaves the existing text unchanged.
        /// </summary>
        protected override void LaunchExpressionBuilderCommandExecuted()
        {
            if (SelectListItemWithTextSelectionMode == SelectListItemWithTextSelectionMode.All)
            {
                var result = DialogService.LaunchExpressionBuilder(this, AllSelectedText, false);
                if (!string.IsNullOrEmpty(result))
                {
                    AllSelectedText = result;
                }
            }
            else
            {
                var result = DialogService.LaunchExpressionBuilder(this, FirstAndLastSelectedText, false);
                if (!string.IsNullOrEmpty(result))
                {
                    FirstAndLastSelectedText = result;
                }
            }
        }
       
        /// <summary>
        /// Rebuilds the view-model state from m_OriginalSteps. With one step, that step is the
        /// get-selected-item step. With two or more, index 0 is treated as the create-variable step
        /// and index 1 as the get step. Both binders are registered in m_IncomingBinders so that
        /// BuildInputTags can reuse them.
        /// </summary>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                var context = new ContextStub();
                int position = 0;

                if (m_OriginalSteps.Count > 1)
                {
                    AmlParam createVarAml = AmPluginComponent.CreateParam(m_OriginalSteps[position].Aml);
                    ActivityInfo createVarActInfo = pluginCoordinator.GetActivityInfo(createVarAml);
                    context.Info = createVarActInfo;
                    IDataBinder createBinder = CreateBinder(createVarActInfo);
                    if (createBinder is CreateVariableBinder createvarBinder)
                    {
                        createVarAml.Activity = createVarActInfo;
                        createVarAml.ApplyActivityConstraints();
                        m_IncomingBinders.Add(createvarBinder, new TaskStepInfoConstruct { StepParam = createVarAml, VersionID = m_OriginalSteps[position].VersionId, Enabled = !m_OriginalSteps[position].IsDisabled });
                        createvarBinder.Load(createVarAml, context);
                        VariableName = createvarBinder.VariableName;
                    }

                    // The position advances even if the first step did not yield a
                    // CreateVariableBinder, so the get step is always read from index 1 when there
                    // are two or more steps.
                    position++;
                }

                AmlParam aml = AmPluginComponent.CreateParam(m_OriginalSteps[position].Aml);
                ActivityInfo actInfo = pluginCoordinator.GetActivityInfo(aml);
                context.Info = actInfo;
                IDataBinder binder = CreateBinder(actInfo);
                if (binder is BamGetSelectedListItemBinder getSelectedListBinder)
                {
                    aml.Activity = actInfo;
                    aml.ApplyActivityConstraints();
                    getSelectedListBinder.Load(aml, context);
                    m_IncomingBinders.Add(getSelectedListBinder, new TaskStepInfoConstruct { StepParam = aml, VersionID = m_OriginalSteps[position].VersionId, Enabled = !m_OriginalSteps[position].IsDisabled });

                    ControlProperties.Clear();
                    foreach (var item in getSelectedListBinder.ObjectProperties)
                    {
                        // This reverses the percent doubling done in BuildInputTags. A null value
                        // stays null.
                        ControlProperties.Add(new AccessibleProperty(item.Name, item.Value?.Replace("%%", "%"), item.IsEnabled));
                    }
                    // Setting the mode goes through its setter, which may switch
                    // StoreVariableType. The explicit assignment below runs afterwards, so the
                    // saved storage type always wins.
                    switch (getSelectedListBinder.QueryMode)
                    {
                        case ListItemQueryMode.First:
                            SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.First;
                            break;
                        case ListItemQueryMode.Last:
                            SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.Last;
                            break;
                        case ListItemQueryMode.All:
                            SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.All;
                            break;
                    }

                    // The presence of RESULTDATASET decides the storage type. A step without it is
                    // read as a variable result, taking the name from ResultVariable.
                    if (!aml.Has("RESULTDATASET"))
                    {
                        StoreVariableType = StoreVariableType.Variable;
                        VariableName = getSelectedListBinder.ResultVariable;
                        getSelectedListBinder.Columns = ListItemQueryColumns.Selected;
                    }
                    else
                    {
                        StoreVariableType = StoreVariableType.Dataset;
                        DatasetName = getSelectedListBinder.ResultDataset;
                        getSelectedListBinder.Columns = ListItemQueryColumns.All;
                    }
                }
            }
        }

        /// <summary>
        /// Resets both error flags and the error list, then checks only the name required by the
        /// current storage type. A dataset step never flags the variable name.
        /// </summary>
        internal override bool Validate()
        {
            ValidationErrors.Clear();
            IsVariableNameInvalid = false;
            IsDatasetNameInvalid = false;
            if (StoreVariableType == StoreVariableType.Variable)
            {
                IsVariableNameInvalid = string.IsNullOrWhiteSpace(VariableName);
                if (IsVariableNameInvalid)
                    ValidationErrors.Add(R.SpecifyVariable);
                else
                {
                    // A valid variable name is registered with the coordinator. This affects the
                    // create-step check in BuildInputTags when it runs later.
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
                    ValidationErrors.Add(R.SpecifyDataset);
            }
            return !IsVariableNameInvalid && !IsDatasetNameInvalid;
        }

        #endregion
    }
}
