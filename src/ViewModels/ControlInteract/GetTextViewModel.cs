/*
 * Builds and reloads the recorder steps that read a control's text into a variable. The layout is
 * the same as for the selected-list-item step, but there is no selection mode and no dataset
 * option. LoadStep reads an optional create-variable step at index 0 and the get-text step after
 * it. It restores VariableName and the control properties, and records both binders in
 * m_IncomingBinders. BuildInputTags then reuses those binders and parameters unless runtime AML is
 * requested. Validate requires a non-blank variable name and registers it with the coordinator.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Core.Binders;
using BelveNex.Plugins.Core.Binders.Variable;
using BelveNex.Plugins.Dissection.Binders;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Recorder.Core.Messages;
using BelveNex.Resources.Recorder.Recorder;
using BelveNex.Utilities.UI;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public class GetTextViewModel : ControlInteractContentViewModelBase
    {
        #region Fields

        private bool m_IsVariableNameInvalid = false;

        #endregion

        #region Constructors

        public GetTextViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager) : base(pluginCoordinator, messenger, helpManager)
        {

        }

        #endregion

        #region Public Properties

        public bool IsVariableNameInvalid
        {
            get { return m_IsVariableNameInvalid; }
            set
            {
                m_IsVariableNameInvalid = value;
                RaisePropertyChanged(nameof(IsVariableNameInvalid), false);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The flag and the error list are cleared first, so errors from an earlier run never carry
        /// over. A whitespace-only name counts as missing.
        /// </summary>
        internal override bool Validate()
        {
            IsVariableNameInvalid = false;
            ValidationErrors.Clear();

            IsVariableNameInvalid = string.IsNullOrWhiteSpace(VariableName);
            if (IsVariableNameInvalid)
            {
                ValidationErrors.Add(R.SpecifyVariable);
            }
            else
            {
                // Registering the name here means that a later BuildInputTags emits a
                // create-variable step only if one was loaded from the saved steps.
                if (!PluginCoordinator.VariableList.Contains(VariableName))
                {
                    PluginCoordinator.VariableList.Add(VariableName);
                }
            }

            return !IsVariableNameInvalid;
        }

        /// <summary>
        /// Returns an optional create-variable step followed by the get-text step. When
        /// isRuntimeAml is true, new binders and parameters are always built. Otherwise the binders
        /// loaded by LoadStep are updated and saved back into their stored StepParam.
        /// </summary>
        internal override IEnumerable<(AmlParam, IDataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var inputTags = new List<(AmlParam, IDataBinder)>();

            //create step to create variable
            var binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is CreateVariableBinder) as CreateVariableBinder;
            // The create step is emitted when the variable is new to the coordinator, or when an
            // existing create step was loaded and must be kept.
            if (!PluginCoordinator.VariableList.Contains(VariableName) || binder != null)
            {
                ActivityInfo createVarInfo = PluginCoordinator.CreateVariableActivityInfo;
                ContextStub context = new ContextStub { Info = createVarInfo };
                AmlParam param = AmPluginComponent.CreateParam(createVarInfo);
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

            ActivityInfo actInfo = PluginCoordinator.InteractivityGetTextActivityInfo;
            var info = new ContextStub { Info = actInfo };

            AmlParam aml = AmPluginComponent.CreateParam(actInfo);
            BamGetTextBinder getTextBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamGetTextBinder) as BamGetTextBinder;
            if (isRuntimeAml || getTextBinder == null)
            {
                getTextBinder = (BamGetTextBinder)CreateBinder(actInfo);
            }
            else
            {
                aml = m_IncomingBinders[getTextBinder].StepParam;
            }

            // The window filters are enabled only for non-empty values. An empty title, class or
            // handle leaves that filter off.
            getTextBinder.ResultVar = VariableName;
            getTextBinder.WindowTitle = WindowTitle;
            getTextBinder.IsFilteredByWindowTitle = !string.IsNullOrEmpty(WindowTitle);
            getTextBinder.WindowClass = WindowClass;
            getTextBinder.IsFilteredByWindowClass = !string.IsNullOrEmpty(WindowClass);
            getTextBinder.WindowHandle = WindowHandle;
            getTextBinder.IsFilteredByWindowHandle = !string.IsNullOrEmpty(WindowHandle);
            // The property list is rebuilt from the UI on every build. Nulls become empty strings
            // and each "%" is doubled, so "a%b" is saved as "a%%b".
            getTextBinder.ObjectProperties.Clear();
            foreach (var accessibleProperty in ControlProperties)
            {
                getTextBinder.ObjectProperties.Add(new ObjectPropertyBinding(accessibleProperty.Name, (accessibleProperty.Value ?? string.Empty).Replace("%", "%%"), accessibleProperty.IsEnabled));
            }
            getTextBinder.Save(aml, info);
            inputTags.Add((aml, getTextBinder));
            return inputTags;
        }

        /// <summary>
        /// With two or more saved steps, index 0 is read as the create-variable step and the
        /// get-text step is read from index 1. With exactly one step, that step is the get-text
        /// step.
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
                        createvarBinder.Load(createVarAml, context);
                        m_IncomingBinders.Add(createvarBinder, new TaskStepInfoConstruct { StepParam = createVarAml, VersionID = m_OriginalSteps[position].VersionId, Enabled = !m_OriginalSteps[position].IsDisabled });
                        VariableName = createvarBinder.VariableName;
                    }

                    position++;
                }

                AmlParam aml = AmPluginComponent.CreateParam(m_OriginalSteps[position].Aml);
                ActivityInfo actInfo = pluginCoordinator.GetActivityInfo(aml);
                context.Info = actInfo;
                IDataBinder binder = CreateBinder(actInfo);
                if (binder is BamGetTextBinder getTextBinder)
                {
                    aml.Activity = actInfo;
                    aml.ApplyActivityConstraints();
                    getTextBinder.Load(aml, context);
                    m_IncomingBinders.Add(getTextBinder, new TaskStepInfoConstruct { StepParam = aml, VersionID = m_OriginalSteps[position].VersionId, Enabled = !m_OriginalSteps[position].IsDisabled });
                    // The get-text step's result variable overrides any name taken from the
                    // create-variable step.
                    VariableName = getTextBinder.ResultVar;

                    ControlProperties.Clear();
                    foreach (var item in getTextBinder.ObjectProperties)
                    {
                        // This collapses "%%" back to "%", undoing the doubling in BuildInputTags.
                        // A null value stays null.
                        ControlProperties.Add(new AccessibleProperty(item.Name, item.Value?.Replace("%%", "%"), item.IsEnabled));
                    }
                }
            }
        }

        #endregion
    }
}
