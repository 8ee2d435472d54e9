/*
 * Records and reloads a browser back-navigation step for a web session. LoadStep loads the first
 * original step's AML into a BackBinder, copies its session name into WebSessionName and stores
 * the binder with its parameter in m_IncomingBinders. BuildInputTags reuses that pair, or makes a
 * new binder for runtime AML or when none was loaded. It then writes the current session name into
 * the binder and appends it after the starting session tags.
 */
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    public class NavigateBackViewModel : WebSessionContentViewModel
    {
        public NavigateBackViewModel(IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, helpManager) { }

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            // The starting session tags come first, so the back-navigation pair is the last entry
            // returned.
            var tags = GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = PluginCoordinator.WebBackNavigationActivityInfo;
            var context = new ContextStub { Info = info };
            var param = AmPluginComponent.CreateParam(info);

            BackBinder binder = null;
            // Because || short-circuits, runtime AML skips the lookup and binder stays null until
            // created below; otherwise the first loaded BackBinder, if any, is picked.
            if (isRuntimeAml || ((binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is BackBinder) as BackBinder) == null))
            {
                binder = CreateBinder(info) as BackBinder;
            }
            else
            {
                // Editing an existing step saves into the parameter kept from LoadStep, not the
                // fresh one made above.
                param = m_IncomingBinders[binder].StepParam;
            }

            binder.SessionName = WebSessionName;

            binder.Save(param, context);
            tags.Add((param, binder));

            return tags;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            //Create context 
            var context = new ContextStub();

            // With no original steps nothing is loaded, but the session is still registered below.
            if (m_OriginalSteps.Any())
            {
                //Create the parameter
                var param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);

                // Get activity info for parameter.
                var info = pluginCoordinator.GetActivityInfo(param);

                context.Info = info;

                // Create binder.
                var binder = CreateBinder(info);
                // A binder of another type is ignored, leaving m_IncomingBinders and
                // WebSessionName unchanged.
                if (binder is BackBinder backBinder)
                {
                    //Load the binder
                    param.Activity = info;
                    param.ApplyActivityConstraints();
                    backBinder.Load(param, context);
                    WebSessionName = backBinder.SessionName;

                    m_IncomingBinders.Add(backBinder, new Constructs.TaskStepInfoConstruct()
                    {
                        StepParam = param,
                        VersionID = m_OriginalSteps[0].VersionId,
                        Enabled = !m_OriginalSteps[0].IsDisabled
                    });
                }
            }

            WebSelector.AddSession(this);
        }
    }
}
