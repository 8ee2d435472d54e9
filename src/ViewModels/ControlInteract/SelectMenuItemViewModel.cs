/*
 * Lets the user pick one entry from a menu built out of a captured control tree, and turns that
 * choice into a saved select-item step. Assigning ItemsContext rebuilds Items by walking the tree
 * recursively: selectable nodes become menu entries or categories, and other nodes are skipped.
 * Running MenuItemSelectedCommand stores the chosen entry and replaces ControlProperties with the
 * live node's accessible properties. BuildInputTags writes those properties and the window filters
 * into a BamSelectBinder. LoadStep goes the other way and refills the view from a saved step.
 * Validate rejects the placeholder entry that stands in until a real one is chosen.
 */
using BelveNex.Accessibility;
using BelveNex.Accessibility.UI.Bindings;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Recorder.Core;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Extensions;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    /// <summary>
    /// View model for choosing one entry from a menu built out of the captured control tree and
    /// saving it as a select-item step.
    /// </summary>
    public class SelectMenuItemViewModel : ControlInteractContentViewModelBase
    {
        /// <summary>
        /// Root of the captured control tree; it is replaced only through the ItemsContext setter,
        /// which also rebuilds Items from it.
        /// </summary>
        private LiveNodeBinding _itemsContext;
        /// <summary>
        /// Set by Validate; true while MenuItem is still the placeholder entry.
        /// </summary>
        private bool _isMenuItemInValid = false;
        /// <summary>
        /// Backing field for the lazily created command exposed as MenuItemSelectedCommand.
        /// </summary>
        private RelayCommand<IMenuItem> _specialKeySelectedCommand;
        /// <summary>
        /// Placeholder entry shown before any choice; IsDefault = true is what Validate treats as
        /// "nothing chosen", and it has no Node.
        /// </summary>
        private IMenuItem _menuItem = new MenuItem { Label = Resources.Recorder.Recorder.R.SelectValue, IsDefault = true };

        public SelectMenuItemViewModel(IRecorderPluginCoordinator pluginCoordinator,
                                          IMessenger messenger,
                                          IHelpManager helpManager)
          : base(pluginCoordinator, messenger, helpManager)
        {
        }

        public LiveNodeBinding ItemsContext
        {
            get
            {
                return _itemsContext;
            }

            // Every assignment rebuilds the whole menu from the new tree, so Items always matches
            // the current context.
            set
            {
                _itemsContext = value;
                Items = CreateItems(ItemsContext);
            }
        }

        public ICollection<IMenuItem> Items
        { get; private set; }

        /// <summary>
        /// Recursively maps a node to menu entries. A selectable node with selectable descendants
        /// becomes one MenuCategory, a selectable node without them becomes one MenuItem, and a
        /// non-selectable node contributes only its children's entries. For example, a root (not
        /// selectable) with child A (selectable), whose children are B (selectable) and C (no
        /// selectable descendants), yields [Category A { B }]; C is filtered out.
        /// </summary>
        private ICollection<IMenuItem> CreateItems(LiveNodeBinding node)
        {
            var selectableChildren = GetSelectableChildren(node);
            if (node.Node is ISelectable)
            {
                if (selectableChildren.Any())
                {
                    var menuItem = new MenuCategory
                    {
                        Label = CreateLabel(node),
                        Node = node,
                        Items = selectableChildren.SelectMany(CreateItems).ToList()
                    };

                    return new List<IMenuItem> { menuItem };
                }

                var menuItemNotCategory = new MenuItem
                {
                    Label = CreateLabel(node),
                    Node = node
                };

                return new List<IMenuItem> { menuItemNotCategory };
            }

            // Non-selectable nodes add no level of their own: their descendants' entries are
            // lifted up into the caller's list.
            return node.Children.SelectMany(CreateItems).ToList();
        }

        /// <summary>
        /// True when any descendant, at any depth, is ISelectable; a node without children returns
        /// false, which ends the recursion.
        /// </summary>
        private bool IsAnyChildSelectable(LiveNodeBinding node)
        {
            return node.Children.Any(x => x.Node is ISelectable || IsAnyChildSelectable(x));
        }

        /// <summary>
        /// Keeps only children that are selectable themselves or lead to a selectable node, so
        /// branches with nothing to choose never reach the menu.
        /// </summary>
        private ICollection<LiveNodeBinding> GetSelectableChildren(LiveNodeBinding node)
        {
            var selectableNodes = node.Children
                                      .Where(child => child.Node is ISelectable || IsAnyChildSelectable(child))
                                      .ToList();

            return selectableNodes;
        }

        /// <summary>
        /// Chooses the entry text: first the node's own text, then its children's texts joined, and
        /// then node.Label as a last resort.
        /// </summary>
        private string CreateLabel(LiveNodeBinding node)
        {
            // For some nodes, text is represented as children rather than the text property.
            var label = (node.Node as IReadOnlyText)?.Text;
            if (string.IsNullOrEmpty(label))
            {
                // Children with non-empty text are concatenated with no separator; for example,
                // children "Save" and " As" give "Save As".
                label = string.Join("", node.Children.Where(x => (x.Node as IReadOnlyText) != null && !string.IsNullOrEmpty((x.Node as IReadOnlyText).Text)).Select(x => (x.Node as IReadOnlyText)?.Text));
            }
            if (string.IsNullOrEmpty(label))
            {
                // Fallback for if we're not getting node.Text or its text can not be represented as a string.
                label = node.Label;
            }
            // The label is shortened through TruncateWithEllipses with a limit of 20.
            return label.TruncateWithEllipses(20);
        }

        /// <summary>
        /// Currently chosen entry. It is set by the command, or rebuilt from the saved Name
        /// property in LoadStep.
        /// </summary>
        public IMenuItem MenuItem
        {
            get { return _menuItem; }
            set
            {
                _menuItem = value;
                RaisePropertyChanged("MenuItem");
            }
        }

        public bool IsMenuItemInValid
        {
            get
            {
                return _isMenuItemInValid;
            }

            set
            {
                _isMenuItemInValid = value;
                RaisePropertyChanged(() => IsMenuItemInValid);
            }
        }

        public ICommand MenuItemSelectedCommand
        {
            get
            {
                // The command is created on first access and then reused.
                return _specialKeySelectedCommand ?? (_specialKeySelectedCommand = new RelayCommand<IMenuItem>(MenuItemSelectedCommandExecuted));
            }
        }

        private void MenuItemSelectedCommandExecuted(IMenuItem menuItem)
        {
            MenuItem = menuItem;
            // Replaces the control properties with those of the chosen live node; BuildInputTags
            // later saves exactly these into the step.
            ControlProperties = GetAccessibleProperties(MenuItem.Node.Node);
        }

        /// <summary>
        /// Builds a select-item step; the SelectMenuItem screen always saves SelectType SelectItem, so
        /// the step reopens in this screen.
        /// </summary>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var result = new List<(AmlParam step, IDataBinder binder)>();

            var commonInfo = PluginCoordinator.InteractivitySelectItemActivityInfo;

            var context = new ContextStub { Info = commonInfo };
            AmlParam step = AmPluginComponent.CreateParam(commonInfo);

            // Picks the binder that LoadStep registered when an existing step is being edited.
            var controlStep = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamSelectBinder) as BamSelectBinder;

            // A runtime build, or no loaded step, gets a fresh binder and keeps the new param
            // created above.
            if (isRuntimeAml || controlStep == null)
            {
                controlStep = CreateBinder(commonInfo) as BamSelectBinder;
            }
            else
            {
                // When editing, saving goes back into the loaded step's own param rather than a
                // new one.
                step = m_IncomingBinders[controlStep].StepParam;
            }

            controlStep.WindowTitle = WindowTitle;
            // Each window filter is turned on only when its value is non-empty; the same rule
            // applies to class and handle below.
            controlStep.IsFilteredByWindowTitle = !string.IsNullOrEmpty(WindowTitle);

            controlStep.WindowClass = WindowClass;
            controlStep.IsFilteredByWindowClass = !string.IsNullOrEmpty(WindowClass);

            controlStep.WindowHandle = WindowHandle;
            controlStep.IsFilteredByWindowHandle = !string.IsNullOrEmpty(WindowHandle);

            controlStep.ObjectProperties.Clear();
            foreach (var oProperty in ControlProperties)
            {
                // A null value becomes empty, and "%" is doubled before saving ("50%" becomes
                // "50%%"); LoadStep undoes this.
                controlStep.ObjectProperties.Add(new ObjectPropertyBinding(oProperty.Name, (oProperty.Value ?? string.Empty).Replace("%", "%%"), oProperty.IsEnabled));
            }

            controlStep.SelectType = SelectAction.SelectItem;

            // Writes the binder's settings into the param; the tuple that follows pairs them for
            // the caller.
            controlStep.Save(step, context);

            result.Add((step, controlStep));

            return result;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // Only the first original step is read; with no steps, the view keeps its defaults.
            if (m_OriginalSteps.Any())
            {
                var step = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
                var pluginInfo = pluginCoordinator.GetActivityInfo(step);

                var context = new ContextStub { Info = pluginInfo };
                var commonStep = CreateBinder(pluginInfo);

                // If the saved step does not produce a BamSelectBinder, nothing is loaded.
                if (commonStep is BamSelectBinder controlStep)
                {
                    // The activity and its constraints are applied to the param before the binder
                    // reads from it.
                    step.Activity = pluginInfo;
                    step.ApplyActivityConstraints();

                    controlStep.Load(step, context);

                    // Registering the binder here is what lets BuildInputTags reuse it and its
                    // param.
                    m_IncomingBinders.Add(controlStep, new TaskStepInfoConstruct { StepParam = step, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });

                    ControlProperties.Clear();
                    foreach (var oProperty in controlStep.ObjectProperties)
                    {
                        // Reverses the save-time escaping: "50%%" turns back into "50%".
                        ControlProperties.Add(new AccessibleProperty(oProperty.Name, oProperty.Value?.Replace("%%", "%"), oProperty.IsEnabled));
                    }

                    // The saved step was made from a chosen entry; without the live control it is
                    // shown by the entry's Name property.
                    MenuItem = new MenuItem { Label = ControlProperties.FirstOrDefault(p => p.Name == "Name")?.Value };
                }
            }
        }

        /// <summary>
        /// The loaded entry from LoadStep has IsDefault false, so it passes; only the initial
        /// placeholder fails.
        /// </summary>
        internal override bool Validate()
        {
            // The flag and error list are reset first so that an earlier failure does not linger.
            IsMenuItemInValid = false;

            ValidationErrors.Clear();

            IsMenuItemInValid = MenuItem.IsDefault;

            if (IsMenuItemInValid)
            {
                ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifyItem);
            }

            return !IsMenuItemInValid;
        }
    }

    /// <summary>
    /// Menu entry that groups the entries built from a selectable node's selectable descendants,
    /// while still carrying that node itself.
    /// </summary>
    public class MenuCategory : IMenuItem
    {
        public LiveNodeBinding Node { get; set; }

        public bool IsDefault { get; set; }

        public string Label { get; set; }

        public ICollection<IMenuItem> Items { get; set; }

    }

    /// <summary>
    /// Leaf menu entry; IsDefault is set only on the placeholder created by the view model.
    /// </summary>
    public class MenuItem : IMenuItem
    {
        public LiveNodeBinding Node { get; set; }

        public bool IsDefault { get; set; }

        public string Label { get; set; }
    }
}
