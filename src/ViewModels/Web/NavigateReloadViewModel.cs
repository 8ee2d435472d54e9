/*
 * Edits a browser refresh step whose only setting is the web session name. The first original step
 * is loaded into a RefreshBinder and remembered with its parameter. When building, that binder and
 * parameter are reused. Runtime AML, or an empty load, instead gets a new binder and parameter
 * from the refresh activity info.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    public class NavigateReloadViewModel : WebSessionContentViewModel
    {
        public NavigateReloadViewModel(IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager) 
            : base(webSelector, pluginCoordinator, messenger, helpManager)
        {
        }

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
			List<(AmlParam Param, IDataBinder Binder)> tagCollection = GetStartingSessionTagCollection(isRuntimeAml).ToList();

			var info = PluginCoordinator.WebRefreshActivityInfo;
			var context = new ContextStub { Info = info };

			AmlParam param = AmPluginComponent.CreateParam(info);

			RefreshBinder binder;
			// Takes the first RefreshBinder among the keys. The cast yields null when there is
			// none, which leads to creating a new one.
			if (isRuntimeAml || (binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is RefreshBinder) as RefreshBinder) == null)
			{
				binder = (RefreshBinder)CreateBinder(info);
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

                if (binder is RefreshBinder b)
                {
                    // The activity is attached and its constraints applied first, so Load reads a
                    // parameter that already has those constraints.
                    param.Activity = v;
                    param.ApplyActivityConstraints();

                    b.Load(param, c);

                    // Restoring the session name here means BuildInputTags writes the same session
                    // back unless the user changes it.
                    WebSessionName = b.SessionName;

                    m_IncomingBinders.Add(b, new TaskStepInfoConstruct { StepParam = param, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });
                }
            }

            WebSelector.AddSession(this);
        }
    }
}
