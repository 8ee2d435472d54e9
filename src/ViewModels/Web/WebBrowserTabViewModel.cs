/*
 * Wraps a browser-tab step in a web view model whose ContentContext is a WebTabViewModel. One
 * constructor builds it from a finished browser selection: it turns the selected tab into a Switch
 * action that searches by the tab's title, and registers that content with the web selector. The
 * other rebuilds it from existing AML, accepting only activities whose ActivityAttribute names
 * SwitchTabBinder. It then passes the task steps to the content's ImportTaskSteps.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.ViewModels.Web.Tabs;
using BelveNex.Accessibility;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Tasks;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    /// <summary>
    /// ViewModel related to a browser selection operated upon a tab
    /// </summary>
    public class WebBrowserTabViewModel : WebViewModel
    {
        /// <summary>
        /// Default constructor for the <see cref="WebBrowserTabViewModel"/>.
        /// </summary>
        /// <param name="args">Arguments containing the data to create the commands</param>
        /// <param name="webSelector"><see cref="IWebSelector"/>This object is used to find remote browsers.</param>
        /// <param name="pluginCoordinator">An IRecorderPluginCoordinator implementation used to build AMLs from tasks using the proper binder.</param>
        /// <param name="helpManager">An Manager used to handle help topics</param>
        public WebBrowserTabViewModel(BrowserSelectionEndedEventArgs args, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            :base(webSelector, pluginCoordinator, messenger, exceptionManager, helpManager)
        {
            if (args == null) { throw new ArgumentNullException(nameof(args)); }

            StepLabel = global::BelveNex.Resources.Recorder.Recorder.R.WebBrowserTabControlName;
            // NewTabSelected and TabSelected both map to Switch. Any other target throws
            // NotSupportedException with the target in its message.
            WebBrowserTabAction tabAction = WebBrowserTabAction.Switch;
            switch (args.Target)
            {
                case BrowserInteractionTarget.NewTabSelected:
                    tabAction = WebBrowserTabAction.Switch;
                    break;

                case BrowserInteractionTarget.TabSelected:
                    tabAction = WebBrowserTabAction.Switch;
                    break;

                default:
                    throw new NotSupportedException($"Target action '{args.Target}' is not supported for Tabs.");
            }

            // The selected tab's title becomes the search value with SearchBy set to Title, so the
            // step identifies the tab by the recorded title.
            WebTabViewModel contextVm = new WebTabViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager) { WebSessionName = args.SessionName, SelectedAction = tabAction, SearchBy = WebBrowserTabSearch.Title, Value = args.SelectedTabTitle };
            ContentContext = contextVm;
            WebSelector.AddSession(contextVm);
        }

        public WebBrowserTabViewModel(AmlParam aml, List<ExecutableStep> taskSteps, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager) 
            : base(webSelector, pluginCoordinator, messenger, exceptionManager, helpManager)
        {
            var info = PluginCoordinator.GetActivityInfo(aml);
            // The attribute is read from the activity info's runtime type, without inheritance. If
            // it is missing, activityAtt is null, the comparison fails, and the exception message
            // shows an empty binder type.
            var activityAtt = info.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault() as ActivityAttribute;

            if (activityAtt?.BinderType == typeof(SwitchTabBinder))
            {
                ContentContext = new WebTabViewModel(WebSelector, pluginCoordinator, MessengerInstance, HelpManager) { SelectedAction = WebBrowserTabAction.Switch };
            }
            else
            {
                throw new NotSupportedException($"BinderType '{activityAtt?.BinderType}' is not supported for Tabs.");
            }

            // Apart from its action, the content is created with no values, so its fields come
            // only from the imported task steps.
            ContentContext.ImportTaskSteps(taskSteps, PluginCoordinator);
        }
    }
}
