/*
 * Drives a browser-level recording step by turning either a live browser selection or a stored
 * step parameter into a WebBrowserInteractAction. Each time SelectedAction changes, it swaps in
 * the matching session content view model. Both constructors go through the SelectedAction setter.
 * The first derives the action from the selection target. The second derives it from the binder
 * type on the activity's ActivityAttribute, then imports the existing task steps into the content
 * model that the setter just created. OriginalSessionName names the first content model, and each
 * later switch copies the name from the previous content model and moves the registration in
 * WebSelector.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.ViewModels.Web.Tabs;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    public class WebBrowserViewModel : WebViewModel
    {
        /// <summary>
        /// The initializer does not run the setter, so no content model exists until a constructor
        /// assigns SelectedAction.
        /// </summary>
        private WebBrowserInteractAction m_SelectedAction = WebBrowserInteractAction.Close;

        /// <summary>
        /// A null args throws ArgumentNullException. A selection target with no mapping throws
        /// NotSupportedException from SetWebBrowserActions.
        /// </summary>
        public WebBrowserViewModel(BrowserSelectionEndedEventArgs args, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, exceptionManager, helpManager)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            //The OriginalSSN will be used to create WebViewModel with the same SSN as user may switch between different web browser's actions
            OriginalSessionName = args.SessionName;

            // Must follow the OriginalSessionName assignment, because the setter names the first
            // content model from it.
            SetWebBrowserActions(args);
        }

        /// <summary>
        /// Rebuilds the step from a stored parameter. SESSION gives the original session name, and
        /// the binder type declared on the activity info's ActivityAttribute gives the action.
        /// </summary>
        public WebBrowserViewModel(AmlParam aml, List<ExecutableStep> taskSteps, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, exceptionManager, helpManager)
        {
            var info = PluginCoordinator.GetActivityInfo(aml);
            // The attribute is read from the runtime type of the activity info, without
            // inheritance. When it is missing, attr is null, no branch matches, and the exception
            // message shows an empty type name.
            var attr = (ActivityAttribute)((object)info).GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();

            // Read before SelectedAction is set, because the setter uses it for the first content
            // model.
            OriginalSessionName = aml.GetString("SESSION");

            if (attr?.BinderType == typeof(CloseBinder))
            {
                SelectedAction = WebBrowserInteractAction.Close;
            }
            else if (attr?.BinderType == typeof(BackBinder))
            {
                SelectedAction = WebBrowserInteractAction.Back;
            }
            else if (attr?.BinderType == typeof(ForwardBinder))
            {
                SelectedAction = WebBrowserInteractAction.Forward;
            }
            else if (attr?.BinderType == typeof(RefreshBinder))
            {
                SelectedAction = WebBrowserInteractAction.Reload;
            }
            else if (attr?.BinderType == typeof(NewTabBinder))
            {
                SelectedAction = WebBrowserInteractAction.NewTab;
            }
            else if (attr?.BinderType == typeof(GetUrlBinder))
            {
                SelectedAction = WebBrowserInteractAction.GetUrl;
            }
            else if (attr?.BinderType == typeof(NavigateBinder))
            {
                SelectedAction = WebBrowserInteractAction.SetUrl;
            }
            else
            {
                throw new NotSupportedException(string.Format("BinderType '{0}' is not supported.", attr?.BinderType));
            }

            // ContentContext is the content model the setter created just above, so the stored
            // steps are imported into the model that matches the action.
            ContentContext.ImportTaskSteps(taskSteps, PluginCoordinator);
        }

        private string OriginalSessionName { get; set; }

        /// <summary>
        /// Every assignment builds a new content model, even for the same value, and replaces
        /// ContentContext. For example, starting on Close for session "S1" creates a close model
        /// named "S1". Switching to GetUrl creates a UrlGetViewModel named "S1", registers it, then
        /// deletes the close model from WebSelector.
        /// </summary>
        public WebBrowserInteractAction SelectedAction
        {
            get { return m_SelectedAction; }
            set
            {
                m_SelectedAction = value;

                WebSessionContentViewModel v = null;
                switch (m_SelectedAction)
                {
                    case WebBrowserInteractAction.Back:
                        v = new NavigateBackViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager);
                        break;
                    case WebBrowserInteractAction.Forward:
                        v = new NavigateForwardViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager);
                        break;
                    case WebBrowserInteractAction.Reload:
                        v = new NavigateReloadViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager);
                        break;
                    case WebBrowserInteractAction.SetUrl:
                        v = new UrlSetViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager);
                        break;
                    case WebBrowserInteractAction.GetUrl:
                        v = new UrlGetViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager);
                        break;
                    case WebBrowserInteractAction.NewTab:
                        v = new NewTabViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager);
                        break;
                    case WebBrowserInteractAction.Close:
                    default: //Set the default selected action - Close. If Default action is 'set URL, user was unable to add Close session task. 
                        v = new CloseSessionViewModel(WebSelector, PluginCoordinator, MessengerInstance, HelpManager);
                        break;
                }

                //Move the session when switching actions
                if (ContentContext != null && ContentContext is IWebSession) // Switching actions, not selecting actions in dropdown for the first time. 
                {
                    var oldSession = (IWebSession)ContentContext;
                    // The name comes from the outgoing content model, so a switch keeps the
                    // current session name rather than returning to OriginalSessionName.
                    v.WebSessionName = oldSession.SessionName;
                    WebSelector.AddSession(v);
                    WebSelector.DeleteSession(oldSession);
                }
                else //Selecting action for the first time, ContentContext is null. 
                {
                    v.WebSessionName = OriginalSessionName;
                    WebSelector.AddSession(v);
                }

                ContentContext = v;
                // Raised only after ContentContext has been replaced, so listeners see the new
                // content model.
                RaisePropertyChanged("SelectedAction", true);
            }
        }

        /// <summary>
        /// Maps a live selection target to an action. No target maps to GetUrl, so GetUrl is
        /// reachable only from a stored step or a later change of SelectedAction. Any other target
        /// throws NotSupportedException.
        /// </summary>
        private void SetWebBrowserActions(BrowserSelectionEndedEventArgs args)
        {
            switch (args.Target)
            {
                case BrowserInteractionTarget.CloseTab:
                    SelectedAction = WebBrowserInteractAction.Close;
                    break;
                case BrowserInteractionTarget.GoBack:
                    SelectedAction = WebBrowserInteractAction.Back;
                    break;
                case BrowserInteractionTarget.GoForward:
                    SelectedAction = WebBrowserInteractAction.Forward;
                    break;
                case BrowserInteractionTarget.Refresh:
                    SelectedAction = WebBrowserInteractAction.Reload;
                    break;
                case BrowserInteractionTarget.Address:
                    SelectedAction = WebBrowserInteractAction.SetUrl;
                    break;
                case BrowserInteractionTarget.NewTab:
                    SelectedAction = WebBrowserInteractAction.NewTab;
                    break;
                default:
                    throw new NotSupportedException(string.Format("Selection '{0}' is not supported.", args.Target));
            }
        }
    }
}
