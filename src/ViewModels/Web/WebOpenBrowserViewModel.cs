/*
 * Wraps the step that opens a browser session, with an OpenSessionViewModel as ContentContext. The
 * first constructor fills it with a session name, browser type and starting URL, and registers it
 * with the web selector. The second rebuilds it from AML: it accepts only activities whose
 * ActivityAttribute names OpenBinder, throws NotSupportedException otherwise, and then imports the
 * task steps into it.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Plugins.Dissection.Shelob;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using GalaSoft.MvvmLight.Messaging;
using BelveNex.Tasks;
using BelveNex.Utilities;
using BelveNex.Utilities.v11;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    public class WebOpenBrowserViewModel : WebViewModel
    {
        public WebOpenBrowserViewModel(string sessionName, BrowserType browserType, string url, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, exceptionManager, helpManager)
        {
            OpenSessionViewModel openSessionVm = new OpenSessionViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager) { SessionName = sessionName, SelectedBrowser = browserType, WebSessionUrl = url };
            ContentContext = openSessionVm;
            WebSelector.AddSession(openSessionVm);
        }

        public WebOpenBrowserViewModel(AmlParam aml, List<ExecutableStep> taskSteps, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager) 
            : base(webSelector, pluginCoordinator, messenger, exceptionManager, helpManager)
        {
            var info = PluginCoordinator.GetActivityInfo(aml);
            // The attribute is read from the activity info's runtime type, without inherited
            // attributes. A missing attribute makes activityAtt null, which fails the check.
            var activityAtt = info.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault() as ActivityAttribute;

            if (activityAtt?.BinderType == typeof(OpenBinder))
            {
                // Unlike the first constructor, this sets no session name, browser or URL, and it
                // does not call AddSession itself.
                ContentContext = new OpenSessionViewModel(WebSelector, pluginCoordinator, MessengerInstance, HelpManager);
            }
            else
            {
                throw new System.NotSupportedException($"BinderType '{activityAtt?.BinderType}' is not supported.");
            }

            ContentContext.ImportTaskSteps(taskSteps, PluginCoordinator);
        }
    }
}
