/*
 * Edits a checkbox step with five actions: Check, Uncheck, Toggle, and the expression-guarded
 * CheckIf and UncheckIf. LoadStep reads the first original step into a BamCheckBinder, registers
 * it, and maps its CheckType, expression and properties into the view. BuildInputTags maps the
 * chosen action back onto that registered binder, or onto a new one, together with the window
 * filters and escaped properties, and saves it into a single param. Validate demands a non-blank
 * expression only for the two conditional actions.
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
    public class SetCheckboxViewModel : ControlInteractContentViewModelBase
    {
        public SetCheckboxViewModel(IRecorderPluginCoordinator pluginCoordinator,
                                    IMessenger messenger,
                                    IHelpManager helpManager)
          : base(pluginCoordinator, messenger, helpManager)
        {
        }

        private string m_Expression;

        /// <summary>
        /// Defaults to Check, which needs no expression.
        /// </summary>
        private ControlInteractAction m_SelectedAction = ControlInteractAction.Check;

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

        private bool m_isExpressionInvalid = false;

        public bool IsExpressionInvalid
        {
            get { return m_isExpressionInvalid; }
            set { m_isExpressionInvalid = value; RaisePropertyChanged(() => IsExpressionInvalid); }
        }



        /// <summary>
        /// Always returns one (param, binder) pair built from the check activity.
        /// </summary>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var result = new List<(AmlParam step, IDataBinder binder)>();

            var commonInfo = PluginCoordinator.InteractivityCheckActivityInfo;

            var context = new ContextStub { Info = commonInfo };
            AmlParam step = AmPluginComponent.CreateParam(commonInfo);
            
            // Reuses the binder that LoadStep registered, if there is one.
            var checkStep = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamCheckBinder) as BamCheckBinder;

            // Runtime builds, or builds with nothing loaded, use a new binder and the fresh param.
            if (isRuntimeAml || checkStep == null)
            {
                checkStep = CreateBinder(commonInfo) as BamCheckBinder;
            }
            else
            {
                // When editing, the save goes into the loaded step's original param.
                step = m_IncomingBinders[checkStep].StepParam;
            }

            // Only the conditional actions write the expression; the others leave it untouched.
            if (SelectedAction == ControlInteractAction.Check)
                checkStep.CheckType = CheckAction.Check;
            else if (SelectedAction == ControlInteractAction.Uncheck)
                checkStep.CheckType = CheckAction.Uncheck;
            else if (SelectedAction == ControlInteractAction.Toggle)
                checkStep.CheckType = CheckAction.Toggle;
            else if (SelectedAction == ControlInteractAction.CheckIf)
            {
                checkStep.CheckType = CheckAction.CheckIf;
                checkStep.Expression = Expression;
            }
            else if (SelectedAction == ControlInteractAction.UncheckIf)
            {
                checkStep.CheckType = CheckAction.UncheckIf;
                checkStep.Expression = Expression;
            }
            
            checkStep.WindowTitle = WindowTitle;
            // Each window filter is on only when its value is non-empty.
            checkStep.IsFilteredByWindowTitle = !string.IsNullOrEmpty(WindowTitle);

            checkStep.WindowClass = WindowClass;
            checkStep.IsFilteredByWindowClass = !string.IsNullOrEmpty(WindowClass);

            checkStep.WindowHandle = WindowHandle;
            checkStep.IsFilteredByWindowHandle = !string.IsNullOrEmpty(WindowHandle);

            checkStep.ObjectProperties.Clear();
            foreach (var oProperty in ControlProperties)
            {
                // A null value becomes empty and "%" is doubled ("5%" becomes "5%%"); LoadStep
                // reverses this.
                checkStep.ObjectProperties.Add(new ObjectPropertyBinding(oProperty.Name, (oProperty.Value ?? string.Empty).Replace("%", "%%"), oProperty.IsEnabled));
            }

            // Writes the binder's settings into the param before it is returned.
            checkStep.Save(step, context);

            result.Add((step, checkStep));

            return result;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // Only the first original step is used; with none, the defaults stay.
            if (m_OriginalSteps.Count > 0)
            {
                var context = new ContextStub();

                var step = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
                var pluginInfo = pluginCoordinator.GetActivityInfo(step);

                context.Info = pluginInfo;
                var commonStep = CreateBinder(pluginInfo);
                // A step that does not yield a BamCheckBinder is not loaded.
                if (commonStep is BamCheckBinder controlStep)
                {
                    // The activity and its constraints are applied before Load reads the param.
                    step.Activity = pluginInfo;
                    step.ApplyActivityConstraints();
                        
                    controlStep.Load(step, context);

                    // Registered so that BuildInputTags saves back into this binder and param.
                    m_IncomingBinders.Add(controlStep, new TaskStepInfoConstruct { StepParam = step, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });

                    ControlProperties.Clear();
                    foreach (var oProperty in controlStep.ObjectProperties)
                    {
                        // Undoes the "%" doubling: "5%%" becomes "5%".
                        ControlProperties.Add(new AccessibleProperty(oProperty.Name, oProperty.Value?.Replace("%%", "%"), oProperty.IsEnabled));
                    }

                    // Each CheckType maps to the matching action, and only the conditional ones
                    // bring their expression back; unmatched types keep the current action.
                    if (controlStep.CheckType == CheckAction.Check)
                        SelectedAction = ControlInteractAction.Check;
                    else if (controlStep.CheckType == CheckAction.Uncheck)
                        SelectedAction = ControlInteractAction.Uncheck;
                    else if (controlStep.CheckType == CheckAction.Toggle)
                        SelectedAction = ControlInteractAction.Toggle;
                    else if (controlStep.CheckType == CheckAction.CheckIf)
                    {
                        SelectedAction = ControlInteractAction.CheckIf;
                        Expression = controlStep.Expression;
                    }
                    else if (controlStep.CheckType == CheckAction.UncheckIf)
                    {
                        SelectedAction = ControlInteractAction.UncheckIf;
                        Expression = controlStep.Expression;
                    }
                }
                
            }
        }
        
        internal override bool Validate()
        {
            // Reset first, so the non-conditional actions always validate as true.
            IsExpressionInvalid = false;
            
            ValidationErrors.Clear();

            if (SelectedAction == ControlInteractAction.CheckIf || SelectedAction == ControlInteractAction.UncheckIf)
            {
                // A null, empty or whitespace-only expression fails for CheckIf and UncheckIf.
                IsExpressionInvalid = string.IsNullOrWhiteSpace(Expression);

                if (IsExpressionInvalid)
                    ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifyExpression);
            }

            return !IsExpressionInvalid;
        }
    }
}
