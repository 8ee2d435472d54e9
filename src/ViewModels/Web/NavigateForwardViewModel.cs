/*
 * Edits a navigate-forward step, whose only setting is the web session name. LoadStep reads the
 * first original step into a ForwardBinder, restores WebSessionName from it, and keeps the binder
 * with its parameter in m_IncomingBinders. BuildInputTags reuses that pair when one exists. For
 * runtime AML, or when nothing was loaded, it creates both fresh. Either way it appends the saved
 * step after the session's starting tags.
 */
using BelveNex.Plugins;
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
    /// <summary>
    /// Represents a navigate forward step of a web session
    /// </summary>
    public class NavigateForwardViewModel : WebSessionContentViewModel
    {
        public NavigateForwardViewModel(IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, helpManager)
        {
        }

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam Param, IDataBinder Binder)> tagCollection = GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = PluginCoordinator.WebForwardNavigationActivityInfo;
            var context = new ContextStub { Info = info };

            AmlParam param = AmPluginComponent.CreateParam(info);

            ForwardBinder binder;
            // Because || short-circuits, the assignment inside the condition runs only when
            // isRuntimeAml is false. In the runtime case, binder is set only by CreateBinder
            // below.
            if (isRuntimeAml || (binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is ForwardBinder) as ForwardBinder) == null)
            {
                binder = (ForwardBinder)CreateBinder(info);
            }
            else
            {
                param = m_IncomingBinders[binder].StepParam;
            }

            binder.SessionName = WebSessionName;

            binder.Save(param, context);
            tagCollection.Add((param, binder));

            return tagCollection;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            var c = new ContextStub();

            if (m_OriginalSteps.Any())
            {
                var param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
                var v = pluginCoordinator.GetActivityInfo(param);
                c.Info = v;
                IDataBinder binder = CreateBinder(v);

                // A step whose activity creates a different binder type is skipped without error,
                // leaving nothing to reuse. The view model is still registered with the selector.
                if (binder is ForwardBinder b)
                {
                    param.Activity = v;
                    param.ApplyActivityConstraints();

                    b.Load(param, c);

                    WebSessionName = b.SessionName;

                    m_IncomingBinders.Add(b, new TaskStepInfoConstruct { StepParam = param, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });
                }
            }

            WebSelector.AddSession(this);
        }
    }
}
