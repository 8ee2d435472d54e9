/*
 * Edits a single web step that checks, unchecks or toggles a checkbox in a web document session,
 * optionally depending on an expression. LoadStep turns the first original step's AML into a
 * CheckBinder, keeps that binder with its step parameter in m_IncomingBinders, and copies its mode
 * and expression into SelectedAction and Expression. Validate requires an expression only for the
 * two conditional actions. BuildInputTags writes the edited values back into the loaded binder and
 * parameter, or into new ones, and appends the step after the session's starting tags.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using GalaSoft.MvvmLight.Messaging;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    public class CheckboxViewModel : WebDocumentContentViewModelBase
    {
        /// <summary>
        /// A new step starts as a plain Check, so building without any user choice produces a Check
        /// binder mode.
        /// </summary>
        private WebDocumentInteractAction m_SelectedAction = WebDocumentInteractAction.Check;
        private string m_Expression;

        public CheckboxViewModel(WebDocumentViewModel webDocumentViewModel, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager) 
            : base(webDocumentViewModel, webSelector, pluginCoordinator, messenger, helpManager)
        {
        }

        public WebDocumentInteractAction SelectedAction 
        { 
            get { return m_SelectedAction; }
            set
            {
                m_SelectedAction = value;
                RaisePropertyChanged(nameof(SelectedAction), true);
            }
        }

        public string Expression
        {
            get { return m_Expression; }
            set 
            { 
                m_Expression = value;
                RaisePropertyChanged(nameof(Expression), true);
            }
        }

        /// <summary>
        /// Errors are cleared first, so each call reports only the current state. Only CheckIf and
        /// UncheckIf need an expression, and whitespace counts as missing: CheckIf with "  " adds
        /// SpecifyExpression and returns false, while Check with a null Expression returns true.
        /// </summary>
        internal override bool Validate()
        {
            ValidationErrors.Clear();

            if ((SelectedAction == WebDocumentInteractAction.CheckIf || SelectedAction == WebDocumentInteractAction.UncheckIf) && string.IsNullOrWhiteSpace(Expression))
            {
                ValidationErrors.Add(global::BelveNex.Resources.Recorder.Recorder.R.SpecifyExpression);
                return false;
            }

            return true;
        }

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam Param, IDataBinder Binder)> tagCollection = GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = PluginCoordinator.WebCheckboxActivityInfo;
            var context = new ContextStub();
            context.Info = info;

            AmlParam param = AmPluginComponent.CreateParam(info);
            // Any CheckBinder found here was registered by LoadStep. Reusing its stored StepParam
            // keeps the edited step tied to the parameter it was loaded from. Runtime AML always
            // gets a fresh binder and parameter instead.
            CheckBinder binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is CheckBinder) as CheckBinder;

            if (isRuntimeAml || binder == null)
            {
                binder = (CheckBinder)CreateBinder(info);
            }
            else
            {
                param = m_IncomingBinders[binder].StepParam;
            }

            // This fills the binder from the document view model's browser binder object before
            // the action fields and SessionName are assigned, so those values are written after
            // it.
            m_WebDocumentViewModel.BrowserBinderObject.PopulateBinderForAMLCreation(binder);

            // Maps the view's action onto CheckAction. The expression goes into CheckIfText or
            // UncheckIfText, depending on which conditional action is selected. An action not
            // listed leaves CheckActionMode as the binder already had it.
            switch (SelectedAction)
            {
                case WebDocumentInteractAction.Check:
                    binder.CheckActionMode = CheckAction.Check;
                    break;
                case WebDocumentInteractAction.CheckIf:
                    binder.CheckActionMode = CheckAction.CheckIf;
                    binder.CheckIfText = Expression;
                    break;
                case WebDocumentInteractAction.Toggle:
                    binder.CheckActionMode = CheckAction.Toggle;
                    break;
                case WebDocumentInteractAction.Uncheck:
                    binder.CheckActionMode = CheckAction.Uncheck;
                    break;
                case WebDocumentInteractAction.UncheckIf:
                    binder.CheckActionMode = CheckAction.UncheckIf;
                    binder.UncheckIfText = Expression;
                    break;
            }

            binder.SessionName = WebSessionName;
            binder.Save(param, context);
            tagCollection.Add((param, binder));

            return tagCollection;
        }

        #region Other
		/// <summary>
		/// Only the first original step is read. The activity is attached and its constraints
		/// applied before Load. The binder is then registered with that step's version and enabled
		/// state, so BuildInputTags can reuse them.
		/// </summary>
		internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                var c = new ContextStub();

                var param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
                var v = pluginCoordinator.GetActivityInfo(param);
                c.Info = v;
                IDataBinder binder = CreateBinder(v);

                if (binder is CheckBinder b)
                {
                    param.Activity = v;
                    param.ApplyActivityConstraints();

                    b.Load(param, c);
                    m_IncomingBinders.Add(b, new TaskStepInfoConstruct { StepParam = param, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });
                    
                    // Maps the loaded mode back onto the view. Both conditional modes restore the
                    // binder's Expression, and setting the properties raises their change
                    // notifications.
                    switch (b.CheckActionMode)
                    {
                        case CheckAction.Check:
                            SelectedAction = WebDocumentInteractAction.Check;
                            break;
                        case CheckAction.Uncheck:
                            SelectedAction = WebDocumentInteractAction.Uncheck;
                            break;
                        case CheckAction.Toggle:
                            SelectedAction = WebDocumentInteractAction.Toggle;
                            break;
                        case CheckAction.CheckIf:
                            SelectedAction = WebDocumentInteractAction.CheckIf;
                            Expression = b.Expression;
                            break;
                        case CheckAction.UncheckIf:
                            SelectedAction = WebDocumentInteractAction.UncheckIf;
                            Expression = b.Expression;
                            break;
                    }
                }
            }

            // This runs even with no original steps or a non-checkbox binder, so the view model is
            // registered with the web selector in every case.
            WebSelector.AddSession(this);
        }
        #endregion Other
    }
}
