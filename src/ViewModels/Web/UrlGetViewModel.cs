/*
 * Builds and reloads the task steps for a recording action that reads a web session's current URL
 * into a named variable. LoadStep reads the original steps back. It keeps each recognised binder
 * in m_IncomingBinders with its step parameter, version and enabled flag, and copies the session
 * and variable names onto this model. BuildInputTags later emits the session's starting tags, then
 * an optional variable-creation pair, then the URL pair, reusing the loaded binders unless runtime
 * output is requested. Validate requires a non-blank VariableName and registers it in the
 * coordinator's variable list, which changes what BuildInputTags emits afterwards.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Core.Binders.Variable;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    public class UrlGetViewModel : WebSessionContentViewModel
    {
        /// <summary>
        /// Backing value for IsVariableNameInvalid; only Validate assigns it in this class.
        /// </summary>
        private bool m_IsVariableNameInvalid = false;

        public UrlGetViewModel(IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, helpManager)
        {
        }

        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsVariableNameInvalid
        {
            get { return m_IsVariableNameInvalid; }
            set
            {
                m_IsVariableNameInvalid = value;
                RaisePropertyChanged("IsVariableNameInvalid", false);
            }
        }

        /// <summary>
        /// Returns the ordered (parameter, binder) pairs for this step. A variable-creation pair is
        /// added when VariableName is not yet in the coordinator's list, or when one was loaded by
        /// LoadStep. For example, a new step with VariableName "url" that is not in the list yields
        /// the starting tags, then the create-variable pair, then the get-URL pair.
        /// </summary>
        override internal IEnumerable<(AmlParam, IDataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var taskParams = GetStartingSessionTagCollection(isRuntimeAml).ToList();

            // Non-null only when LoadStep found a variable-creation binder among the original
            // steps.
            var varBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is CreateVariableBinder) as CreateVariableBinder;
            if (!PluginCoordinator.VariableList.Contains(VariableName) || varBinder != null)
            {
                var varInfo = PluginCoordinator.CreateVariableActivityInfo;
                var varContext = new ContextStub() { Info = varInfo };

                var ssaml = AmPluginComponent.CreateParam(varInfo);

                // Runtime output, or no loaded binder, gets a fresh binder and parameter.
                // Otherwise the loaded binder is saved back into the parameter it was loaded from.
                if (isRuntimeAml || varBinder == null)
                {
                    varBinder = (CreateVariableBinder)CreateBinder(varInfo);
                }
                else
                {
                    ssaml = m_IncomingBinders[varBinder].StepParam;
                }

                varBinder.VariableName = VariableName;
                varBinder.Parameter = true;

                // Save writes the binder's values into the parameter using the variable activity's
                // info carried in the context.
                varBinder.Save(ssaml, varContext);
                taskParams.Add((ssaml, varBinder));
            }

            var info = PluginCoordinator.WebGetUrlActivityInfo;
            var context = new ContextStub() { Info = info };

            // Same reuse rule as the variable step: a new binder and parameter for runtime output
            // or a first build, otherwise the loaded pair.
            var aml = AmPluginComponent.CreateParam(info);
            var getUrlBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is GetUrlBinder) as GetUrlBinder;
            if (isRuntimeAml || getUrlBinder == null)
            {
                getUrlBinder = (GetUrlBinder)CreateBinder(info);
            }
            else
            {
                aml = m_IncomingBinders[getUrlBinder].StepParam;
            }

            getUrlBinder.SessionName = WebSessionName;
            // The URL result goes into the same name given to the variable step above, so the two
            // pairs refer to one variable.
            getUrlBinder.ResultVariable = VariableName;

            getUrlBinder.Save(aml, context);
            taskParams.Add((aml, getUrlBinder));
            return taskParams;
        }

        /// <summary>
        /// With one original step, that step is read as the URL step. With two or more, index 0 is
        /// read as a variable step and index 1 as the URL step, and later steps are not read. A
        /// step whose binder is not the expected type is left out of m_IncomingBinders without
        /// error.
        /// </summary>
        override internal void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                var context = new ContextStub();
                int taskOffset = 0;

                if (m_OriginalSteps.Count > 1)
                {
                    var varAml = AmPluginComponent.CreateParam(m_OriginalSteps[taskOffset].Aml);
                    var varInfo = pluginCoordinator.GetActivityInfo(varAml);
                    context.Info = varInfo;
                    var binder = CreateBinder(varInfo);
                    if (binder is CreateVariableBinder)
                    {
                        var varBinder = ((CreateVariableBinder)binder);
                        varAml.Activity = varInfo;
                        varAml.ApplyActivityConstraints();
                        varBinder.Load(varAml, context);
                        m_IncomingBinders.Add(varBinder, new TaskStepInfoConstruct() { StepParam = varAml, VersionID = m_OriginalSteps[taskOffset].VersionId, Enabled = !m_OriginalSteps[taskOffset].IsDisabled });
                        VariableName = varBinder.VariableName;
                    }
                    // The offset advances even when the first step was not a variable binder, so
                    // index 1 is always the one read as the URL step.
                    taskOffset++;
                }

                var aml = AmPluginComponent.CreateParam(m_OriginalSteps[taskOffset].Aml);
                var info = pluginCoordinator.GetActivityInfo(aml);
                context.Info = info;
                var getUrlBinder = CreateBinder(info);
                if (getUrlBinder is GetUrlBinder)
                {
                    var binder = (GetUrlBinder)getUrlBinder;
                    aml.Activity = info;
                    aml.ApplyActivityConstraints();
                    binder.Load(aml, context);
                    m_IncomingBinders.Add(binder, new TaskStepInfoConstruct() { StepParam = aml, VersionID = m_OriginalSteps[taskOffset].VersionId, Enabled = !m_OriginalSteps[taskOffset].IsDisabled });

                    WebSessionName = binder.SessionName;
                    // This runs after the variable step was read, so the URL step's result
                    // variable overrides the name taken from it.
                    VariableName = binder.ResultVariable;
                }
            }
            // Runs whether or not any original steps were loaded.
            WebSelector.AddSession(this);
        }

        /// <summary>
        /// Clears earlier errors and reports one when VariableName is null, empty or whitespace. On
        /// success it adds the name to the coordinator's list. Once the name is listed, a later
        /// BuildInputTags with no loaded variable binder emits no create-variable pair.
        /// </summary>
        override internal bool Validate()
        {
            IsVariableNameInvalid = false;

            ValidationErrors.Clear();

            IsVariableNameInvalid = string.IsNullOrWhiteSpace(VariableName);
            if (IsVariableNameInvalid)
            {
                ValidationErrors.Add(global::BelveNex.Resources.Recorder.Recorder.R.SpecifyVariable);
            }
            else
            {
                //Add variables to the list in case of user misses the binder value at this point
                if (!PluginCoordinator.VariableList.Contains(VariableName))
                {
                    PluginCoordinator.VariableList.Add(VariableName);
                }
            }

            return !IsVariableNameInvalid;
        }
    }
}
