/*
 * Edits a select step whose action is either a plain Select or a SelectIf guarded by an
 * expression. LoadStep reads the first original step into a BamSelectBinder, registers it, and
 * copies its properties, action and expression into the view. BuildInputTags either reuses that
 * registered binder and its param or creates new ones, then writes back the action, window filters
 * and properties. Validate requires a non-blank expression only when SelectIf is chosen.
 */
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Resources.Recorder;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BelveNex.Plugins;
using BelveNex.Accessibility;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public class SelectViewModel : ControlInteractContentViewModelBase
    {
        public SelectViewModel(IRecorderPluginCoordinator pluginCoordinator,
                               IMessenger messenger,
                               IHelpManager helpManager) : base(pluginCoordinator, messenger, helpManager)
        {
        }

        private string m_Expression;

        /// <summary>
        /// Starts as Select, so a new step with no expression passes Validate.
        /// </summary>
        private ControlInteractAction m_SelectedAction = ControlInteractAction.Select;

        public ControlInteractAction SelectedAction
        {
            get { return m_SelectedAction; }
            set { m_SelectedAction = value; RaisePropertyChanged("SelectedAction"); }
        }

        public string Expression
        {
            get { return m_Expression; }
            set { m_Expression = value; RaisePropertyChanged("Expression"); }
        }

        private bool m_IsExpressionInvalid = false;

        public bool IsExpressionInvalid
        {
            get { return m_IsExpressionInvalid; }
            set { m_IsExpressionInvalid = value; RaisePropertyChanged(() => IsExpressionInvalid); }
        }


        /// <summary>
        /// Produces exactly one (param, binder) pair built from the select-item activity.
        /// </summary>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var result = new List<(AmlParam step, IDataBinder binder)>();

            var commonInfo = PluginCoordinator.InteractivitySelectItemActivityInfo;

            var context = new ContextStub { Info = commonInfo };
            AmlParam step = AmPluginComponent.CreateParam(commonInfo);

            // Finds the binder that LoadStep registered for the step being edited.
            var selectStep = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamSelectBinder) as BamSelectBinder;


            // Runtime builds, or builds with nothing loaded, use a new binder and keep the fresh
            // param created above.
            if (isRuntimeAml || selectStep == null)
            {
                selectStep = CreateBinder(commonInfo) as BamSelectBinder;
            }
            else
            {
                // When editing, the loaded step's own param receives the save.
                step = m_IncomingBinders[selectStep].StepParam;
            }

            // Only Select and SelectIf are mapped. The expression is written only for SelectIf,
            // and any other action leaves the binder's SelectType unchanged.
            if (SelectedAction == ControlInteractAction.Select)
                selectStep.SelectType = SelectAction.Select;
            else if (SelectedAction == ControlInteractAction.SelectIf)
            {
                selectStep.SelectType = SelectAction.SelectIf;
                selectStep.Expression = Expression;
            }



            selectStep.WindowTitle = WindowTitle;
            // Each window filter is enabled only when its value is non-empty.
            selectStep.IsFilteredByWindowTitle = !string.IsNullOrEmpty(WindowTitle);

            selectStep.WindowClass = WindowClass;
            selectStep.IsFilteredByWindowClass = !string.IsNullOrEmpty(WindowClass);

            selectStep.WindowHandle = WindowHandle;
            selectStep.IsFilteredByWindowHandle = !string.IsNullOrEmpty(WindowHandle);

            selectStep.ObjectProperties.Clear();
            foreach (var oProperty in ControlProperties)
            {
                // A null value becomes empty, and "%" is doubled ("a%b" becomes "a%%b"); LoadStep
                // halves it again.
                selectStep.ObjectProperties.Add(new ObjectPropertyBinding(oProperty.Name, (oProperty.Value ?? string.Empty).Replace("%", "%%"), oProperty.IsEnabled));
            }

            // Writes the binder's settings into the param before the pair is returned.
            selectStep.Save(step, context);

            result.Add((step, selectStep));

            return result;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // Only the first original step is read; an empty list leaves the view as it is.
            if (m_OriginalSteps.Any())
            {
                var context = new ContextStub();

                var step = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
                var pluginInfo = pluginCoordinator.GetActivityInfo(step);

                context.Info = pluginInfo;
                var commonStep = CreateBinder(pluginInfo);
                // Any other binder type leaves the view unchanged.
                if (commonStep is BamSelectBinder controlStep)
                {
                    
                    // The activity and its constraints are set on the param before Load reads it.
                    step.Activity = pluginInfo;
                    step.ApplyActivityConstraints();

                    controlStep.Load(step, context);

                    // Registration lets BuildInputTags later reuse this binder and param.
                    m_IncomingBinders.Add(controlStep, new TaskStepInfoConstruct { StepParam =  step, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });

                    ControlProperties.Clear();
                    foreach (var oProperty in controlStep.ObjectProperties)
                    {
                        // Undoes the save-time escaping: "a%%b" becomes "a%b".
                        ControlProperties.Add(new AccessibleProperty(oProperty.Name, oProperty.Value?.Replace("%%", "%"), oProperty.IsEnabled));
                    }

                    // A SelectType other than Select or SelectIf leaves SelectedAction at its
                    // prior value.
                    if (controlStep.SelectType == SelectAction.Select)
                        SelectedAction = ControlInteractAction.Select;
                    else if (controlStep.SelectType == SelectAction.SelectIf)
                    {
                        SelectedAction = ControlInteractAction.SelectIf;
                        Expression = controlStep.Expression;
                    }

                }
            }
        }

        internal override bool Validate()
        {
            // Cleared first, so a plain Select always validates as true.
            IsExpressionInvalid = false;

            ValidationErrors.Clear();

            if (SelectedAction == ControlInteractAction.SelectIf)
            {
                // A null, empty or whitespace-only expression counts as missing.
                IsExpressionInvalid = string.IsNullOrWhiteSpace(Expression);

                if (IsExpressionInvalid)
                    ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifyExpression);
            }

            return !IsExpressionInvalid;
        }
    }
}
