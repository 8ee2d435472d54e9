/*
 * Builds the view model for a step that acts on one control, from either a live control or a saved
 * step. The live constructor derives the offered actions from the interfaces the control
 * implements and records its window and accessible properties. The saved-step constructor infers
 * the action from the activity's binder type, rereads the window fields and properties from the
 * step, and offers a fixed set of actions around the saved one. In both cases the window fields
 * and properties must be filled before SelectedAction is set, because its setter builds the
 * content view model for that action and copies them into it. Saved task steps are imported only
 * after that, so they land in the content view model just chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using BelveNex.Accessibility;
using BelveNex.Accessibility.UI.Bindings;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Extensions;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Utilities.v11;

using GalaSoft.MvvmLight.Messaging;

using BelveNex.Tasks;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public class ControlInteractViewModel : StepViewModelBase
    {
        private readonly IHelpManager _helpManager;
        /// <summary>
        /// Builds the step from a live control. The helpManager check runs first, so a null
        /// helpManager is reported even when control is also null.
        /// </summary>
        public ControlInteractViewModel(INode control, LiveNodeBinding childrenContext, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, exceptionManager)
        {
            this._helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
            //// Ensure we have a control
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // Fills Actions from the control's interfaces; this must happen before the last line,
            // which selects the first action added here.
            this.SetNodeActions(control);
            this.ChildrenContext = childrenContext;
            // Decides later whether a SelectItem content view model receives ChildrenContext.
            this.IsControlShowable = control is IShowable;

            // A null title becomes empty, and every "%" is doubled, e.g. "50% done" becomes "50%%
            // done".
            this.WindowTitle = (control.Window.Title ?? string.Empty).Replace("%", "%%");
            // Only a fallback identifier is kept: the class is read only when the title is empty,
            // and the handle only when the class is empty too. For a control with title "" and
            // class "Edit", WindowClass is "Edit" and WindowHandle stays unset.
            if (string.IsNullOrEmpty(this.WindowTitle))
            {
                this.WindowClass = control.Window.Class;
                if (string.IsNullOrEmpty(this.WindowClass))
                {
                    this.WindowHandle = control.Window.Handle.ToString();
                }
            }

            // Stays empty unless a non-empty "Class" property is seen; with several, the last
            // non-empty one wins.
            string nodeClass = string.Empty;

            //// Build the accessibility properties
            this.ControlAccessibleProperties = new List<AccessibleProperty>();
            foreach (var prop in control.Properties)
            {
                if (prop.Name == "Class" && !string.IsNullOrEmpty(prop.Value))
                {
                    nodeClass = prop.Value;
                }

                // The "Value" property is kept by name but with an empty value and disabled, so
                // the control's current content is not used to identify it.
                if (prop.Name == "Value")
                {
                    this.ControlAccessibleProperties.Add(new AccessibleProperty(prop.Name, string.Empty, false));
                }
                else
                {
                    this.ControlAccessibleProperties.Add(prop);
                }
            }
            // A label already set is kept; otherwise the control's class is used, or the
            // workspace-control resource text when no class was found.
            if (string.IsNullOrEmpty(StepLabel)) StepLabel = string.IsNullOrEmpty(nodeClass) ? BelveNex.Resources.Recorder.Recorder.R.WorkspaceControl : nodeClass;
            // Setting the first action builds its content view model; for a control that only
            // implements ICheckable this is Check.
            if (this.Actions.Count > 0) this.SelectedAction = this.Actions.First();
        }

        /// <summary>
        /// Rebuilds the step from saved parameters; Actions is cleared so only the set added by
        /// SetAvailableEditActionAndSelection is offered.
        /// </summary>
        public ControlInteractViewModel(AmlParam aml, List<ExecutableStep> taskSteps, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, exceptionManager)
        {
            this._helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
            this.IsControlShowable = false;
            this.Actions.Clear();

            var info = this.PluginCoordinator.GetActivityInfo(aml);
            // The ActivityAttribute is read from the runtime type of the activity info; its
            // BinderType decides the action below.
            var attrib = (ActivityAttribute)((object)info).GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();

            // MouseTo remains the action when the binder type matches no branch.
            ControlInteractAction action = ControlInteractAction.MouseTo;

            if (attrib.BinderType == typeof(BamMoveMouseToObjectBinder))
            {
                action = ControlInteractAction.MouseTo;
            }
            else if (attrib.BinderType == typeof(BamGetTextBinder))
            {
                action = ControlInteractAction.GetText;
            }
            else if (attrib.BinderType == typeof(BamGetItemsBinder))
            {
                action = ControlInteractAction.GetItems;
            }
            else if (attrib.BinderType == typeof(BamCheckBinder))
            {
                // One binder type covers five checkbox actions, so the saved step is loaded into a
                // fresh binder to read which one, e.g. CheckType Toggle gives Toggle.
                var interactBinder = (BamCheckBinder)Activator.CreateInstance(attrib.BinderType);
                var context = new ContextStub();
                interactBinder.Load(aml, context);

                if (interactBinder.CheckType == CheckAction.Check) action = ControlInteractAction.Check;
                else if (interactBinder.CheckType == CheckAction.CheckIf) action = ControlInteractAction.CheckIf;
                else if (interactBinder.CheckType == CheckAction.Toggle) action = ControlInteractAction.Toggle;
                else if (interactBinder.CheckType == CheckAction.Uncheck) action = ControlInteractAction.Uncheck;
                else if (interactBinder.CheckType == CheckAction.UncheckIf) action = ControlInteractAction.UncheckIf;
            }
            else if (attrib.BinderType == typeof(BamGetItemsBinder))
            {
                action = ControlInteractAction.GetItems;
            }
            else if (attrib.BinderType == typeof(BamSetSelectedListItemBinder))
            {
                action = ControlInteractAction.SelectListItem;
            }
            else if (attrib.BinderType == typeof(BamSelectBinder))
            {
                // As with the checkbox binder, the select binder is loaded from the step to tell
                // Select, SelectIf and SelectItem apart.
                var interactBinder = (BamSelectBinder)Activator.CreateInstance(attrib.BinderType);
                var context = new ContextStub();
                interactBinder.Load(aml, context);

                if (interactBinder.SelectType == SelectAction.Select) action = ControlInteractAction.Select;
                else if (interactBinder.SelectType == SelectAction.SelectIf) action = ControlInteractAction.SelectIf;
                else if (interactBinder.SelectType == SelectAction.SelectItem) action = ControlInteractAction.SelectItem;
            }
            else if (attrib.BinderType == typeof(BamSetTextBinder))
            {
                action = ControlInteractAction.SetText;
            }
            else if (attrib.BinderType == typeof(BamGetSelectedTreeItemBinder))
            {
                action = ControlInteractAction.GetSelectedItem;
            }
            else if (attrib.BinderType == typeof(BamGetSelectedListItemBinder))
            {
                action = ControlInteractAction.GetSelectedItems;
            } 

            this.ControlAccessibleProperties = new List<AccessibleProperty>();
            // Properties are taken only when the step has them; otherwise the list stays empty and
            // IsControlPropertiesValid returns false.
            // Values are read back plain, since each save doubles "%" again.
            if (aml.Has("OBJECTPROPERTIES"))
            {
                var properties = DissectionBinder.ConvertStringToPropertyBindings(aml.GetString("OBJECTPROPERTIES"));
                foreach (var prop in properties)
                {
                    this.ControlAccessibleProperties.Add(new AccessibleProperty(prop.Name, prop.Value?.Replace("%%", "%"), prop.IsEnabled));
                }
            }
            // Missing fields default to empty rather than null; content binders only turn on a
            // window filter for a non-empty value.
            this.WindowTitle = aml.GetString("WINDOWTITLE", string.Empty);
            this.WindowClass = aml.GetString("WINDOWCLASS", string.Empty);
            this.WindowHandle = aml.GetString("WINDOWHANDLE", string.Empty);

            // Runs after the window fields and properties are set, since selecting the action
            // copies them into the new content view model.
            SetAvailableEditActionAndSelection(action);
            // Imports into whatever ContentContext the selection just built.
            this.ContentContext.ImportTaskSteps(taskSteps, PluginCoordinator);
        }

        /// <summary>
        /// True only for a live control that implements IShowable; always false when editing a
        /// saved step, so SelectItem then gets a content view model without items to pick from.
        /// </summary>
        private bool IsControlShowable { get; set; }

        /// <summary>
        /// Handed to the SelectItem content view model only for a showable live control; the
        /// saved-step constructor never sets it.
        /// </summary>
        public LiveNodeBinding ChildrenContext
        {
            get;
            private set;
        }

        /// <summary>
        /// Handed to each content view model the SelectedAction setter builds; an empty list makes
        /// IsControlPropertiesValid false.
        /// </summary>
        private List<AccessibleProperty> ControlAccessibleProperties { get; set; }

        private string WindowTitle { get; set; }

        private string WindowHandle { get; set; }

        private string WindowClass { get; set; }
        
        private ControlInteractAction m_SelectedAction;
        /// <summary>
        /// Setting an action swaps ContentContext for a view model matching it. Checkbox and select
        /// actions reuse the current content view model when it is already of the right type, so
        /// switching Check to Toggle only changes its SelectedAction; every other action gets a new
        /// one.
        /// </summary>
        public ControlInteractAction SelectedAction
        {
            get => m_SelectedAction;
            set
            {
                m_SelectedAction = value;
                ControlInteractContentViewModelBase contentViewModel = null;

                if (this.m_SelectedAction == ControlInteractAction.MouseTo)
                {
                    contentViewModel = new MoveMouseViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager);
                }
                else if (this.m_SelectedAction == ControlInteractAction.GetText)
                {
                    contentViewModel = new GetTextViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager);
                }
                else if (this.m_SelectedAction == ControlInteractAction.SetText)
                {
                    contentViewModel = new SetTextViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager);
                }
                else if (this.m_SelectedAction == ControlInteractAction.Press)
                {
                }
                else if (this.m_SelectedAction == ControlInteractAction.Check ||
                        this.m_SelectedAction == ControlInteractAction.CheckIf ||
                        this.m_SelectedAction == ControlInteractAction.Toggle ||
                        this.m_SelectedAction == ControlInteractAction.Uncheck ||
                        this.m_SelectedAction == ControlInteractAction.UncheckIf)
                {
                    if (this.ContentContext is SetCheckboxViewModel setCheckboxViewModel)
                    {
                        setCheckboxViewModel.SelectedAction = this.m_SelectedAction;
                        contentViewModel = setCheckboxViewModel;
                    }
                    else
                    {
                        contentViewModel = new SetCheckboxViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager)
                        {
                            SelectedAction = this.m_SelectedAction
                        };
                    }
                }
                else if (this.m_SelectedAction == ControlInteractAction.GetSelectedItems)
                {
                    contentViewModel = new GetSelectedListItemViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager);
                }
                else if (this.m_SelectedAction == ControlInteractAction.GetSelectedItem)
                {
                    contentViewModel = new GetSelectedTreeItemViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager);
                }
                else if (this.m_SelectedAction == ControlInteractAction.SelectItem)
                {
                    // Only a showable live control supplies ChildrenContext as the items to choose
                    // from; otherwise the view model is built without it.
                    if (this.IsControlShowable)
                    {
                        contentViewModel = new SelectMenuItemViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager)
                        {
                            ItemsContext = this.ChildrenContext
                        };
                    }
                    else
                    {
                        contentViewModel = new SelectMenuItemViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager);
                    }
                }
                else if (this.m_SelectedAction == ControlInteractAction.SelectListItem)
                {
                    contentViewModel = new SelectListItemViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager);
                }
                else if (this.m_SelectedAction == ControlInteractAction.GetItems)
                {
                    contentViewModel = new GetItemsViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager);
                }
                else if (this.m_SelectedAction == ControlInteractAction.Select || this.m_SelectedAction == ControlInteractAction.SelectIf)
                {
                    if (this.ContentContext is SelectViewModel selectViewModel)
                    {
                        selectViewModel.SelectedAction = this.m_SelectedAction;
                        contentViewModel = selectViewModel;
                    }
                    else
                    {
                        contentViewModel = new SelectViewModel(this.PluginCoordinator, this.MessengerInstance, this._helpManager)
                        {
                            SelectedAction = this.m_SelectedAction
                        };
                    }
                }

                ////Content based properties
                if (contentViewModel != null)
                {
                    contentViewModel.WindowTitle = this.WindowTitle;
                    contentViewModel.WindowClass = this.WindowClass;
                    contentViewModel.WindowHandle = this.WindowHandle;
                    contentViewModel.ControlProperties = this.ControlAccessibleProperties;
                }

                this.ContentContext = contentViewModel;

                this.RaisePropertyChanged("SelectedAction", true);
            }
        }

        /// <summary>
        /// Bound list of offered actions; its order decides which one the live constructor selects
        /// first.
        /// </summary>
        private readonly ObservableCollection<ControlInteractAction> m_Actions = new ObservableCollection<ControlInteractAction>();
        public ObservableCollection<ControlInteractAction> Actions
        {
            get => m_Actions;
        }

        /// <summary>
        /// Adds actions in a fixed order: container actions, then SetText, Select and SelectIf, the
        /// five checkbox actions, GetText, and MouseTo last for every control. An editable text box
        /// that is also IReadOnlyText gets SetText, GetText, MouseTo, so SetText is the default.
        /// </summary>
        private void SetNodeActions(INode control)
        {
            if (control is ISelectableContainer)
            {
                if (control is IShowable)
                {
                    this.m_Actions.AddDistinct(ControlInteractAction.SelectItem);
                } 

                // Grids that are also tables get no list-item actions.
                if (control is IListView || (control is IGrid && !(control is ITable)))
                {
                    this.m_Actions.AddDistinct(ControlInteractAction.SelectListItem);
                    this.m_Actions.AddDistinct(ControlInteractAction.GetSelectedItems);
                }

                if (control is ITreeView)
                {
                    this.m_Actions.AddDistinct(ControlInteractAction.GetSelectedItem);
                }

                this.m_Actions.AddDistinct(ControlInteractAction.GetItems);
            }

            if (control is IEditableText)
            {
                this.m_Actions.AddDistinct(ControlInteractAction.SetText);
            }

            if (control is ISelectable)
            {
                this.m_Actions.AddDistinct(ControlInteractAction.Select);
                this.m_Actions.AddDistinct(ControlInteractAction.SelectIf);
            }

            if (control is ICheckable)
            {
                this.m_Actions.AddDistinct(ControlInteractAction.Check);
                this.m_Actions.AddDistinct(ControlInteractAction.CheckIf);
                this.m_Actions.AddDistinct(ControlInteractAction.Toggle);
                this.m_Actions.AddDistinct(ControlInteractAction.Uncheck);
                this.m_Actions.AddDistinct(ControlInteractAction.UncheckIf);
            }

            if (control is IReadOnlyText)
            {
                this.m_Actions.AddDistinct(ControlInteractAction.GetText);
            }
            this.m_Actions.AddDistinct(ControlInteractAction.MouseTo);
        }


        /// <summary>
        /// Offers the saved action together with related ones, then selects it. After the clear in
        /// the saved-step constructor, SetText yields SetText, GetText, MouseTo. An action matched
        /// by no branch adds nothing but is still selected.
        /// </summary>
        public void SetAvailableEditActionAndSelection(ControlInteractAction action)
        {
            if (action == ControlInteractAction.MouseTo || action == ControlInteractAction.GetText)
            {
                this.Actions.AddDistinct(ControlInteractAction.GetText);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            else if (action == ControlInteractAction.SetText)
            {
                this.Actions.AddDistinct(ControlInteractAction.SetText);
                this.Actions.AddDistinct(ControlInteractAction.GetText);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            else if (action == ControlInteractAction.Select || action == ControlInteractAction.SelectIf)
            {
                this.Actions.AddDistinct(ControlInteractAction.Select);
                this.Actions.AddDistinct(ControlInteractAction.SelectIf);
                this.Actions.AddDistinct(ControlInteractAction.GetText);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            else if (action == ControlInteractAction.Check ||
                     action == ControlInteractAction.CheckIf ||
                     action == ControlInteractAction.Toggle ||
                     action == ControlInteractAction.Uncheck ||
                     action == ControlInteractAction.UncheckIf)
            {
                this.Actions.AddDistinct(ControlInteractAction.Check);
                this.Actions.AddDistinct(ControlInteractAction.CheckIf);
                this.Actions.AddDistinct(ControlInteractAction.Toggle);
                this.Actions.AddDistinct(ControlInteractAction.Uncheck);
                this.Actions.AddDistinct(ControlInteractAction.UncheckIf);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            else if (action == ControlInteractAction.SelectItem)
            {
                this.Actions.AddDistinct(ControlInteractAction.SelectItem);
                this.Actions.AddDistinct(ControlInteractAction.GetText);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            else if (action == ControlInteractAction.SelectListItem)
            {
                this.Actions.AddDistinct(ControlInteractAction.SelectListItem);
                this.Actions.AddDistinct(ControlInteractAction.GetText);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            else if (action == ControlInteractAction.GetItems)
            {
                this.Actions.AddDistinct(ControlInteractAction.GetItems);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            else if (action == ControlInteractAction.GetSelectedItem)
            {
                this.Actions.AddDistinct(ControlInteractAction.GetSelectedItem);
                this.Actions.AddDistinct(ControlInteractAction.GetItems);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            else if (action == ControlInteractAction.GetSelectedItems)
            {
                this.Actions.AddDistinct(ControlInteractAction.GetSelectedItems);
                this.Actions.AddDistinct(ControlInteractAction.GetItems);
                this.Actions.AddDistinct(ControlInteractAction.MouseTo);
            }
            this.SelectedAction = action;
        }

        /// <summary>
        /// False when the live control had no properties or the saved step had no OBJECTPROPERTIES
        /// entry.
        /// </summary>
        public bool IsControlPropertiesValid()
        {
            return ControlAccessibleProperties.Count > 0;
        }
    }
}
