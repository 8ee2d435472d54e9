/*
 * Handles a recorded interaction with one element of a web page: which actions the element offers,
 * which action is selected, and which per-action content view model is active. A live selection
 * sets element-kind flags from the tag and type attribute, fills BrowserBinderObject from the
 * selection, builds the offered actions, then picks a default. A stored step instead creates and
 * loads its binder from the ActivityAttribute, fills BrowserBinderObject from that binder, maps
 * the binder type to an action, and builds the offered list from that action. Every selection goes
 * through SelectedAction, which creates the matching content model with this instance and
 * SessionName and registers it with WebSelector.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Extensions;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.ViewModels.Web.Tabs;
using BelveNex.Resources.Recorder;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    /// <summary>
    /// Handles the document elements interaction
    /// </summary>
    public class WebDocumentViewModel : WebViewModel
    {
        /// <summary>
        /// Copied into each content model's WebSessionName when that model is created.
        /// </summary>
        private string m_SessionName;
        /// <summary>
        /// Filled in both constructors before any action is chosen. SetNodeActions reads
        /// IsParentTableAvailable from it.
        /// </summary>
        public BrowserBinderConstruct BrowserBinderObject = new BrowserBinderConstruct();
        WebDocumentInteractAction m_SelectedAction;
        /// <summary>
        /// Set only by the selection constructor, and at most one of the three can be true because
        /// of the else-if chain. In the stored-step constructor all three stay false.
        /// </summary>
        bool isCheckBox = false;
        bool isTable = false;
        bool isSelect = false;

        /// <summary>
        /// Read-only field exposed through Actions. Both action-list builders add to it.
        /// </summary>
        private readonly ObservableCollection<WebDocumentInteractAction> m_Actions = new ObservableCollection<WebDocumentInteractAction>();

        /// <summary>
        /// Builds the model from a live selection. A null args throws ArgumentNullException.
        /// </summary>
        public WebDocumentViewModel(BrowserSelectionEndedEventArgs args, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, exceptionManager, helpManager)
        {
            if (args == null) throw new ArgumentNullException("args");

            SessionName = args.SessionName;
            StepLabel = global::BelveNex.Resources.Recorder.Recorder.R.WebDocumentControlName;

            // Tag and type attribute are compared in lower case. A missing Element or Tag leaves
            // every flag false. A checkbox is an "input" tag whose type is "checkbox", so an input
            // with type "CheckBox" also counts.
            if (args.Element?.Tag?.ToLower() == "input" && args?.Element?.GetAttribute("type")?.ToLower() == "checkbox")
            {
                isCheckBox = true;
            }
            else if (args.Element?.Tag?.ToLower() == "table")
            {
                isTable = true;
            }
            else if (args.Element?.Tag?.ToLower() == "select")
            {
                isSelect = true;
            }

            // SetNodeActions reads IsParentTableAvailable, so it runs after the load.
            // SetDefaultNodeActions runs last because it assigns SelectedAction, which creates the
            // content model.
            BrowserBinderObject.LoadFromSelection(args);
            SetNodeActions();
            SetDefaultNodeActions(args);
        }

        /// <summary>
        /// Builds the model from a stored parameter and its task steps. The binder type on the
        /// activity's ActivityAttribute decides the action.
        /// </summary>
        public WebDocumentViewModel(AmlParam aml, List<ExecutableStep> taskSteps, IWebSelector selector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(selector, pluginCoordinator, messenger, exceptionManager, helpManager)
        {
            Actions.Clear();
            // Every branch below overwrites this, except a CheckBinder whose mode matches no case;
            // that step keeps GetValue.
            WebDocumentInteractAction action = WebDocumentInteractAction.GetValue;

            var info = PluginCoordinator.GetActivityInfo(aml);
            var attr = (ActivityAttribute)((object)info).GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();

            // The binder is created through the type's parameterless constructor. The cast throws
            // InvalidCastException if the type is not a BrowserBinder.
            var binder = (BrowserBinder)Activator.CreateInstance(attr.BinderType);

            var gC = new ContextStub() { Info = info };
            // Load must run before SessionName is read from the binder just below.
            binder.Load(aml, gC);

            BrowserBinderObject.LoadFromIncomingAML(binder);
            SessionName = binder.SessionName;

            if (attr?.BinderType == typeof(GetBinder))
            {
                action = WebDocumentInteractAction.GetValue;
            }
            else if (attr?.BinderType == typeof(SetBinder))
            {
                action = WebDocumentInteractAction.SetValue;
            }
            else if (attr?.BinderType == typeof(ExtractTableBinder))
            {
                action = WebDocumentInteractAction.Table;
            }
            else if (attr?.BinderType == typeof(TriggerBinder))
            {
                action = WebDocumentInteractAction.Click;
            }
            else if (attr?.BinderType == typeof(CheckBinder))
            {
                var checkbinder = (CheckBinder)binder;
                // Each check mode maps to the action of the same meaning.
                switch (checkbinder.CheckActionMode)
                {
                    case CheckAction.Check:
                        action = WebDocumentInteractAction.Check;
                        break;
                    case CheckAction.Uncheck:
                        action = WebDocumentInteractAction.Uncheck;
                        break;
                    case CheckAction.Toggle:
                        action = WebDocumentInteractAction.Toggle;
                        break;
                    case CheckAction.CheckIf:
                        action = WebDocumentInteractAction.CheckIf;
                        break;
                    case CheckAction.UncheckIf:
                        action = WebDocumentInteractAction.UncheckIf;
                        break;
                }
            }
            else if (attr?.BinderType == typeof(SelectListItemBinder))
            {
                action = WebDocumentInteractAction.SelectItem;
            }
            else
            {
                throw new NotSupportedException(string.Format("BinderType '{0}' is not supported.", attr?.BinderType));
            }

            // The offered list is rebuilt from the saved action because the element flags are
            // unknown here. The selection made inside creates the content model that
            // ImportTaskSteps then fills.
            SetAvailableEditActionAndSelection(action);
            ContentContext.ImportTaskSteps(taskSteps, PluginCoordinator);
        }

        /// <summary>
        /// The setter does not update content models that already exist. Only models created after
        /// a change take the new name.
        /// </summary>
        public string SessionName
        {
            get { return m_SessionName; }
            set
            {
                m_SessionName = value;
                RaisePropertyChanged("SessionName", true);
            }
        }

        public ObservableCollection<WebDocumentInteractAction> Actions { get { return m_Actions; } }

        /// <summary>
        /// Each assignment creates and registers a new content model, even when the value is
        /// unchanged. A value matching no case leaves ContentContext as it was but still raises the
        /// notification.
        /// </summary>
        public WebDocumentInteractAction SelectedAction
        {
            get { return m_SelectedAction; }
            set
            {
                m_SelectedAction = value;

                switch (m_SelectedAction)
                {
                    case WebDocumentInteractAction.Click:
                        var clickViewModel = new ClickViewModel(this, WebSelector, PluginCoordinator, MessengerInstance, HelpManager) { WebSessionName = SessionName };
                        ContentContext = clickViewModel;
                        WebSelector.AddSession(clickViewModel);
                        break;

                    case WebDocumentInteractAction.GetValue:
                        var getValueViewModel = new GetValueViewModel(this, WebSelector, PluginCoordinator, MessengerInstance, HelpManager) { WebSessionName = SessionName };
                        ContentContext = getValueViewModel;
                        WebSelector.AddSession(getValueViewModel);
                        break;
                    case WebDocumentInteractAction.SetValue:
                        var setValueViewModel = new SetValueViewModel(this, WebSelector, PluginCoordinator, MessengerInstance, HelpManager) { WebSessionName = SessionName };
                        ContentContext = setValueViewModel;
                        WebSelector.AddSession(setValueViewModel);
                        break;
                    case WebDocumentInteractAction.Check:
                    case WebDocumentInteractAction.CheckIf:
                    case WebDocumentInteractAction.Toggle:
                    case WebDocumentInteractAction.Uncheck:
                    case WebDocumentInteractAction.UncheckIf:
                        // SelectedAction here reads the value just stored, so the checkbox model
                        // receives the specific check mode, for example CheckIf.
                        var checkboxViewModel = new CheckboxViewModel(this, WebSelector, PluginCoordinator, MessengerInstance, HelpManager) { WebSessionName = SessionName, SelectedAction = SelectedAction };
                        ContentContext = checkboxViewModel;
                        WebSelector.AddSession(checkboxViewModel);
                        break;
                    case WebDocumentInteractAction.Table:
                        var extractTableViewModel = new ExtractTableViewModel(this, WebSelector, PluginCoordinator, MessengerInstance, HelpManager) { WebSessionName = SessionName };
                        ContentContext = extractTableViewModel;
                        WebSelector.AddSession(extractTableViewModel);
                        break;
                    case WebDocumentInteractAction.SelectItem:
                        var selectItemViewModel = new SelectItemViewModel(this, WebSelector, PluginCoordinator, MessengerInstance, HelpManager) { WebSessionName = SessionName };
                        ContentContext = selectItemViewModel;
                        WebSelector.AddSession(selectItemViewModel);
                        break;
                }

                RaisePropertyChanged("SelectedAction", true);
            }
        }

        /// <summary>
        /// Set default node task based on selected node's element
        /// </summary>
        /// <param name="args"></param>
        private void SetDefaultNodeActions(BrowserSelectionEndedEventArgs args)
        {
            // Precedence runs table, checkbox, select, then button or "a" tags, then inputs of
            // type button, submit or reset. For example, <input type="submit"> becomes Click,
            // <input type="text"> stays GetValue, and a div stays GetValue.
            WebDocumentInteractAction action = WebDocumentInteractAction.GetValue;

            if (isTable)
            {
                action = WebDocumentInteractAction.Table;
            }
            else if (isCheckBox)
            {
                action = WebDocumentInteractAction.Check;
            }
            else if (isSelect)
            {
                action = WebDocumentInteractAction.SelectItem;
            }
            else if (args.Element?.Tag?.ToLower() == "button" || args.Element?.Tag?.ToLower() == "a")
            {
                action = WebDocumentInteractAction.Click;
            }
            else if (args.Element?.Tag?.ToLower() == "input")
            {
                var type = args?.Element?.GetAttribute("type")?.ToLower();

                if (type == "button" || type == "submit" || type == "reset")
                {
                    action = WebDocumentInteractAction.Click;
                }
            }

            SelectedAction = action; //Make sure the setter fires.
        }

        /// <summary>
        /// Sets action options for the selected node
        /// </summary>
        private void SetNodeActions()
        {
            // Offered actions depend on the element kind. For example, a select element offers
            // GetValue, SetValue, Click and SelectItem, and a checkbox offers the five check
            // actions plus GetValue.
            if (isCheckBox)
            {
                m_Actions.AddDistinct(WebDocumentInteractAction.Check);
                m_Actions.AddDistinct(WebDocumentInteractAction.CheckIf);
                m_Actions.AddDistinct(WebDocumentInteractAction.Toggle);
                m_Actions.AddDistinct(WebDocumentInteractAction.Uncheck);
                m_Actions.AddDistinct(WebDocumentInteractAction.UncheckIf);
                m_Actions.AddDistinct(WebDocumentInteractAction.GetValue);
            }
            else if (isTable)
            {
                m_Actions.AddDistinct(WebDocumentInteractAction.Table);
            }
            else if (isSelect) //ListItem list binder
            {
                m_Actions.AddDistinct(WebDocumentInteractAction.GetValue);
                m_Actions.AddDistinct(WebDocumentInteractAction.SetValue);
                m_Actions.AddDistinct(WebDocumentInteractAction.Click);
                m_Actions.AddDistinct(WebDocumentInteractAction.SelectItem);
            }
            else
            {
                m_Actions.AddDistinct(WebDocumentInteractAction.GetValue);
                m_Actions.AddDistinct(WebDocumentInteractAction.SetValue);
                m_Actions.AddDistinct(WebDocumentInteractAction.Click);
            }

            // Table is added for any element kind when a parent table is available, including
            // checkboxes and selects.
            if (BrowserBinderObject.IsParentTableAvailable)
            {
                m_Actions.AddDistinct(WebDocumentInteractAction.Table);
            }
        }

        /// <summary>
        /// Offered actions for a stored step depend only on its saved action. For example, a stored
        /// Click or GetValue step offers GetValue and Click but not SetValue, and a stored Table
        /// step offers only Table.
        /// </summary>
        private void SetAvailableEditActionAndSelection(WebDocumentInteractAction action)
        {
            switch (action)
            {
                case WebDocumentInteractAction.Click:
                case WebDocumentInteractAction.GetValue:
                    {
                        Actions.AddDistinct(WebDocumentInteractAction.GetValue);
                        Actions.AddDistinct(WebDocumentInteractAction.Click);
                    }
                    break;
                case WebDocumentInteractAction.SetValue:
                    {
                        Actions.AddDistinct(WebDocumentInteractAction.GetValue);
                        Actions.AddDistinct(WebDocumentInteractAction.Click);
                        Actions.AddDistinct(WebDocumentInteractAction.SetValue);
                    }
                    break;
                case WebDocumentInteractAction.Check:
                case WebDocumentInteractAction.CheckIf:
                case WebDocumentInteractAction.Toggle:
                case WebDocumentInteractAction.Uncheck:
                case WebDocumentInteractAction.UncheckIf:
                    {
                        Actions.AddDistinct(WebDocumentInteractAction.GetValue);
                        Actions.AddDistinct(WebDocumentInteractAction.Check);
                        Actions.AddDistinct(WebDocumentInteractAction.Uncheck);
                        Actions.AddDistinct(WebDocumentInteractAction.Toggle);
                        Actions.AddDistinct(WebDocumentInteractAction.CheckIf);
                        Actions.AddDistinct(WebDocumentInteractAction.UncheckIf);
                    }
                    break;
                case WebDocumentInteractAction.Table:
                    {
                        Actions.AddDistinct(WebDocumentInteractAction.Table);
                    }
                    break;
                case WebDocumentInteractAction.SelectItem:
                    {
                        Actions.AddDistinct(WebDocumentInteractAction.GetValue);
                        Actions.AddDistinct(WebDocumentInteractAction.SetValue);
                        Actions.AddDistinct(WebDocumentInteractAction.Click);
                        Actions.AddDistinct(WebDocumentInteractAction.SelectItem);
                    }
                    break;
            }

            // Assigned last so the matching content model exists before the constructor imports
            // task steps into ContentContext.
            SelectedAction = action;
        }
    }
}
