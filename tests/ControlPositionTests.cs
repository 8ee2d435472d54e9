/*
 * Tests the recorder's control-interaction and mouse-position steps. A step is recorded from fake
 * accessible nodes, or from a screen point and a window, and its action and settings are changed.
 * The test then reads the saved markup and reopens it the same way the step factory does. The
 * reopened view model must keep its action, its content settings and its label, and must save the
 * same markup again. One coordinator, one messenger and one Services object are shared by all view
 * models in a test. Reload relies on the coordinator's activity lists to choose the view model
 * type. Each fake node class implements just the interfaces that decide which actions the step
 * offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Accessibility;
using BelveNex.Accessibility.UI.Bindings;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.ControlInteract;
using BelveNex.Recorder.Core.ViewModels.Position;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using MoveToControlViewModel = BelveNex.Recorder.Core.ViewModels.ControlInteract.MoveMouseViewModel;
using MoveToPointViewModel = BelveNex.Recorder.Core.ViewModels.Position.MoveMouseViewModel;

namespace BelveNex.Recorder.Core.Tests
{
    public class ControlPositionTests
    {
        private readonly RecorderPluginCoordinator m_Coordinator = new RecorderPluginCoordinator();
        private readonly IMessenger m_Messenger = new Messenger();
        private readonly Services m_Services = new Services();

        public ControlPositionTests()
        {
            // xUnit builds a new instance of the class for each test, so this registration runs
            // before every test.
            TestServices.Register();
        }

        private sealed class Services : IExceptionManager, IHelpManager
        {
            /// <summary>
            /// Rethrows any exception a view model reports, with its caption, so the test fails
            /// instead of the error being logged and ignored; help requests do nothing.
            /// </summary>
            public void HandleException(string caption, Exception ex) => throw new InvalidOperationException(caption, ex);
            public void OpenTopic(HelpTopics topic) { }
            public void OpenTopic(int helpId) { }
        }

        private sealed class Window : IWindow
        {
            /// <summary>
            /// Title and Class default to null, so a window built without them can only be matched
            /// by this fixed handle, which the handle test expects as "4242".
            /// </summary>
            public IntPtr Handle { get; set; } = new IntPtr(4242);
            public string Title { get; set; }
            public string Class { get; set; }
            public INode GetAtScreenCoords(int x, int y) => null;
            public void Dispose() { }
        }

        private class Node : INode
        {
            public Node(params (string name, string value)[] properties)
            {
                // Each name and value pair becomes one accessible property, in the order given;
                // the offered-actions test reads the single property's value as the expected step
                // label.
                Properties = properties.Select(p => new AccessibleProperty(p.name, p.value, true)).ToList();
            }

            /// <summary>
            /// The default title contains a percent sign, so the save tests can check that it comes
            /// out doubled in the markup.
            /// </summary>
            public IWindow Window { get; set; } = new Window { Title = "Orders - 100% done", Class = "OrdersWnd" };
            public INode Parent => null;
            public BoundingRect BoundingRectangle => null;
            public IEnumerable<AccessibleProperty> Properties { get; }
            public IEnumerable<AccessibleProperty> BrowserProperties => Enumerable.Empty<AccessibleProperty>();
            public List<INode> Children { get; } = new List<INode>();
            /// <summary>
            /// Children is a List so tests can add nodes, and the same list is exposed through
            /// INode.
            /// </summary>
            IEnumerable<INode> INode.Children => Children;
        }

        /// <summary>
        /// Each marker node has a single Class property, so the step label equals that class value,
        /// for example "SysListView32" for the list.
        /// </summary>
        private sealed class ListNode : Node, ISelectableContainer, IListView { public ListNode() : base(("Class", "SysListView32")) { } }
        private sealed class TableNode : Node, ISelectableContainer, IGrid, ITable { public TableNode() : base(("Class", "Grid")) { } }
        private sealed class TreeNode : Node, ISelectableContainer, ITreeView { public TreeNode() : base(("Class", "SysTreeView32")) { } }
        private sealed class EditNode : Node, IEditableText, IReadOnlyText { public EditNode() : base(("Class", "Edit")) { } public string Text => "x"; }
        private sealed class CheckNode : Node, ISelectable, ICheckable { public CheckNode() : base(("Class", "Button")) { } }
        private sealed class MenuNode : Node, IShowable, ISelectableContainer { public MenuNode() : base(("Class", "ComboBox")) { } }

        private sealed class ItemNode : Node, ISelectable, IReadOnlyText
        {
            /// <summary>
            /// Menu entries carry a Name and the role "list item"; a chosen entry's properties
            /// become the saved OBJECTPROPERTIES.
            /// </summary>
            public ItemNode(string text) : base(("Name", text), ("Role", "list item")) { Text = text; }
            public string Text { get; }
        }

        /// <summary>
        /// A control that offers every action: a showable list, tree, text box and checkbox.
        /// </summary>
        private sealed class AnyNode : Node, IShowable, ISelectableContainer, IListView, ITreeView, IEditableText, IReadOnlyText, ISelectable, ICheckable
        {
            /// <summary>
            /// The Value property is saved as "-Value=" with its text dropped, while Class and Name
            /// keep their values, as the save test expects.
            /// </summary>
            public AnyNode() : base(("Class", "Custom"), ("Name", "50% off"), ("Value", "current text")) { }
            public string Text => "Orders";
        }

        /// <summary>
        /// Records the control as the control selector reports it: a showable control comes with
        /// the tree below it.
        /// </summary>
        private ControlInteractViewModel Record(INode node)
        {
            LiveNodeBinding children = null;
            // Only a showable node gets its child tree loaded; other nodes pass null children.
            if (node is IShowable)
            {
                // The dialog service only reports a control whose items cannot be read.
                var loader = new SelectableContainerLoader(null);
                loader.LoadChildren(node);
                // The assertion makes sure the loaded tree is complete before it is handed to the
                // step.
                Assert.True(loader.HasLoaded);
                children = loader.Content;
            }
            return new ControlInteractViewModel(node, children, m_Coordinator, m_Messenger, m_Services, m_Services);
        }

        /// <summary>
        /// Reopens saved markup as AmlService.CreateStepViewModel does.
        /// </summary>
        private StepViewModelBase Reload(string markup)
        {
            // Each non-blank trimmed line becomes one executable step, and the first step's
            // activity picks the view model. A position activity, or a window focus followed by
            // more steps, reopens as a position step; a lone window-focus step does not, because
            // && binds tighter than ||.
            var steps = markup.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(aml => new ExecutableStep { Aml = aml }).ToList();
            var param = AmPluginComponent.CreateParam(steps[0].Aml);
            var info = m_Coordinator.GetActivityInfo(param);
            var recorderProperties = param.GetString("AM_RECORDERPROPERTIES");
            StepViewModelBase vm;
            if (m_Coordinator.PositionList.Contains(info) || m_Coordinator.WindowFocusActivityInfo == info && steps.Count > 1)
            {
                vm = new PositionViewModel(param, steps, m_Coordinator, m_Messenger, m_Services, m_Services);
            }
            else
            {
                // A variable step comes before the control step, for example AMVARIABLE then
                // AMOBJECTGETTEXT, so the control activity is read from the second line.
                if (m_Coordinator.CreateVariableActivityInfo == info)
                    param = AmPluginComponent.CreateParam(steps[1].Aml);
                Assert.Contains(m_Coordinator.GetActivityInfo(param), m_Coordinator.ControlInteractList);
                vm = new ControlInteractViewModel(param, steps, m_Coordinator, m_Messenger, m_Services, m_Services);
            }
            // The recorder properties are always read from the first line, even when the control
            // activity is on the second.
            vm.SetRecordStepConstructFromString(recorderProperties);
            return vm;
        }

        /// <summary>
        /// Each step as its element name and its attributes in name order; an empty attribute counts
        /// as none (a reopened step writes its unused window filters as empty).
        /// </summary>
        private static List<string> Steps(string markup)
        {
            // Normalises a step for comparison by dropping empty attributes and sorting the rest
            // by name, so <AMX B="2" A="1" C="" /> becomes "AMX A=1 B=2".
            return markup.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(AmPluginComponent.CreateParam)
                .Select(p => p.Name + " " + string.Join(" ", System.Xml.Linq.XElement.Parse(p.Markup).Attributes().Where(a => a.Value != "").OrderBy(a => a.Name.LocalName).Select(a => a.Name.LocalName + "=" + a.Value)))
                .ToList();
        }

        private static string Attribute(string markup, int step, string key)
        {
            // The step index is zero-based; the result is null for a key the step does not have,
            // as the window-handle check expects.
            return AmPluginComponent.CreateParam(markup.Split('\n', StringSplitOptions.RemoveEmptyEntries)[step]).GetString(key);
        }

        public static IEnumerable<object[]> OfferedActions()
        {
            // Lists each fake node with its expected actions in order: the first entry is the
            // action the step starts on, and MouseTo always comes last.
            const ControlInteractAction MouseTo = ControlInteractAction.MouseTo;
            yield return new object[] { new Node(("Class", "Static")), new[] { MouseTo } };
            yield return new object[] { new ListNode(), new[] { ControlInteractAction.SelectListItem, ControlInteractAction.GetSelectedItems, ControlInteractAction.GetItems, MouseTo } };
            yield return new object[] { new TableNode(), new[] { ControlInteractAction.GetItems, MouseTo } };
            yield return new object[] { new TreeNode(), new[] { ControlInteractAction.GetSelectedItem, ControlInteractAction.GetItems, MouseTo } };
            yield return new object[] { new EditNode(), new[] { ControlInteractAction.SetText, ControlInteractAction.GetText, MouseTo } };
            yield return new object[] { new CheckNode(), new[] { ControlInteractAction.Select, ControlInteractAction.SelectIf, ControlInteractAction.Check,
                ControlInteractAction.CheckIf, ControlInteractAction.Toggle, ControlInteractAction.Uncheck, ControlInteractAction.UncheckIf, MouseTo } };
            yield return new object[] { new MenuNode(), new[] { ControlInteractAction.SelectItem, ControlInteractAction.GetItems, MouseTo } };
        }

        [Theory]
        [MemberData(nameof(OfferedActions))]
        public void ControlStepOffersTheActionsOfItsControlAndStartsOnTheFirst(INode node, ControlInteractAction[] expected)
        {
            var vm = Record(node);

            // The arrays are compared in order, so a reordering of the offered actions also fails
            // the test.
            Assert.Equal(expected, vm.Actions);
            Assert.Equal(expected[0], vm.SelectedAction);
            Assert.Equal(node.Properties.Single().Value, vm.StepLabel);
            Assert.True(vm.IsControlPropertiesValid());
        }

        [Fact]
        public void ControlWithoutPropertiesIsNotAStepAndWindowIsMatchedByTitleClassOrHandle()
        {
            // A node with no properties cannot be a control step.
            Assert.False(Record(new Node()).IsControlPropertiesValid());

            var byClass = Record(new Node(("Class", "Edit")) { Window = new Window { Title = "", Class = "Notepad" } });
            var byHandle = Record(new Node(("Class", "Edit")) { Window = new Window() });
            // An empty title is still written, the class is written, and no handle is written when
            // a class is available.
            Assert.Equal(new[] { "", "Notepad", null }, new[] { "WINDOWTITLE", "WINDOWCLASS", "WINDOWHANDLE" }.Select(k => Attribute(byClass.AMLMarkup, 0, k)));
            Assert.Equal("4242", Attribute(byHandle.AMLMarkup, 0, "WINDOWHANDLE"));
            // With neither a title nor a class, the handle is written and title filtering is
            // switched off.
            Assert.Equal("False", Attribute(byHandle.AMLMarkup, 0, "ISFILTEREDBYWINDOWTITLE"));
        }

        public static IEnumerable<object[]> ControlActions()
        {
            // Packs the action, an edit to its content, a projection of the content state to
            // compare after reopening, and the expected element names in order. As casts through
            // object because each action has a different content type.
            object[] Case(ControlInteractAction action, Action<StepContentViewModelBase> edit, Func<StepContentViewModelBase, object> state, params string[] elements)
                => new object[] { action, edit, state, elements };
            T As<T>(StepContentViewModelBase c) => (T)(object)c;

            // A click other than None adds an AMMOUSECLICK step after the move; the next case,
            // with None, saves only the move.
            yield return Case(ControlInteractAction.MouseTo, c => { As<MoveToControlViewModel>(c).SelectedClickAction = MouseClickType.DoubleClick; As<MoveToControlViewModel>(c).SelectedMouseButton = MouseButton.Right; },
                c => (As<MoveToControlViewModel>(c).SelectedClickAction, As<MoveToControlViewModel>(c).SelectedMouseButton), "AMOBJECTMOVEMOUSE", "AMMOUSECLICK");
            yield return Case(ControlInteractAction.MouseTo, c => As<MoveToControlViewModel>(c).SelectedClickAction = MouseClickType.None,
                c => As<MoveToControlViewModel>(c).SelectedClickAction, "AMOBJECTMOVEMOUSE");
            // Storing text into a variable writes a variable step ahead of the control step.
            yield return Case(ControlInteractAction.GetText, c => c.VariableName = "orderName", c => c.VariableName, "AMVARIABLE", "AMOBJECTGETTEXT");
            yield return Case(ControlInteractAction.SetText, c => As<SetTextViewModel>(c).Text = "hello", c => As<SetTextViewModel>(c).Text, "AMOBJECTSETTEXT");
            // Check, Toggle and Uncheck all save as AMOBJECTCHECK, so the reopened step must tell
            // them apart through the content's selected action.
            foreach (var check in new[] { ControlInteractAction.Check, ControlInteractAction.Toggle, ControlInteractAction.Uncheck })
                yield return Case(check, c => { }, c => As<SetCheckboxViewModel>(c).SelectedAction, "AMOBJECTCHECK");
            foreach (var checkIf in new[] { ControlInteractAction.CheckIf, ControlInteractAction.UncheckIf })
                yield return Case(checkIf, c => As<SetCheckboxViewModel>(c).Expression = "%count% > 1",
                    c => (As<SetCheckboxViewModel>(c).SelectedAction, As<SetCheckboxViewModel>(c).Expression), "AMOBJECTCHECK");
            yield return Case(ControlInteractAction.Select, c => { }, c => As<SelectViewModel>(c).SelectedAction, "AMOBJECTSELECT");
            yield return Case(ControlInteractAction.SelectIf, c => As<SelectViewModel>(c).Expression = "%ok%", c => As<SelectViewModel>(c).Expression, "AMOBJECTSELECT");
            yield return Case(ControlInteractAction.SelectListItem, c => { As<SelectListItemViewModel>(c).SelectListItemSelectionMode = SelectListItemSelectionMode.AtIndex; As<SelectListItemViewModel>(c).Index = "3"; },
                c => (As<SelectListItemViewModel>(c).SelectListItemSelectionMode, As<SelectListItemViewModel>(c).Index), "AMOBJECTSELECTLISTITEM");
            yield return Case(ControlInteractAction.SelectListItem, c => { As<SelectListItemViewModel>(c).SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.Last; As<SelectListItemViewModel>(c).Text = "Paid"; },
                c => (As<SelectListItemViewModel>(c).SelectListItemWithTextSelectionMode, As<SelectListItemViewModel>(c).Text), "AMOBJECTSELECTLISTITEM");
            yield return Case(ControlInteractAction.GetItems, c => As<GetItemsViewModel>(c).DatasetName = "orders",
                c => (As<GetItemsViewModel>(c).StoreVariableType, As<GetItemsViewModel>(c).DatasetName), "AMOBJECTGETITEMS");
            // The default is a dataset; switching to a variable adds a variable step in front.
            yield return Case(ControlInteractAction.GetItems, c => { As<GetItemsViewModel>(c).StoreVariableType = StoreVariableType.Variable; c.VariableName = "items"; },
                c => (As<GetItemsViewModel>(c).StoreVariableType, c.VariableName), "AMVARIABLE", "AMOBJECTGETITEMS");
            yield return Case(ControlInteractAction.GetSelectedItems, c => { As<GetSelectedListItemViewModel>(c).SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.All; As<GetSelectedListItemViewModel>(c).DatasetName = "rows"; },
                c => (As<GetSelectedListItemViewModel>(c).SelectListItemWithTextSelectionMode, As<GetSelectedListItemViewModel>(c).StoreVariableType, As<GetSelectedListItemViewModel>(c).DatasetName), "AMOBJECTGETSELECTEDLISTITEM");
            yield return Case(ControlInteractAction.GetSelectedItems, c => { As<GetSelectedListItemViewModel>(c).SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.Last; c.VariableName = "row"; },
                c => (As<GetSelectedListItemViewModel>(c).SelectListItemWithTextSelectionMode, As<GetSelectedListItemViewModel>(c).StoreVariableType, c.VariableName), "AMVARIABLE", "AMOBJECTGETSELECTEDLISTITEM");
            yield return Case(ControlInteractAction.GetSelectedItem, c => { As<GetSelectedTreeItemViewModel>(c).StoreVariableType = StoreVariableType.Dataset; As<GetSelectedTreeItemViewModel>(c).DatasetName = "node"; },
                c => (As<GetSelectedTreeItemViewModel>(c).StoreVariableType, As<GetSelectedTreeItemViewModel>(c).DatasetName), "AMOBJECTGETSELECTEDTREEITEM");
            yield return Case(ControlInteractAction.GetSelectedItem, c => c.VariableName = "node", c => c.VariableName, "AMVARIABLE", "AMOBJECTGETSELECTEDTREEITEM");
        }

        [Theory]
        [MemberData(nameof(ControlActions))]
        public void ControlStepSavesItsActionAndReopensAsSaved(ControlInteractAction action, Action<StepContentViewModelBase> edit,
            Func<StepContentViewModelBase, object> state, string[] elements)
        {
            // AnyNode offers every action, so each case can select its own action.
            var vm = Record(new AnyNode());
            Assert.Contains(action, vm.Actions);
            vm.SelectedAction = action;
            edit(vm.ContentContext);
            var markup = vm.AMLMarkup;
            Assert.True(vm.Validate());

            Assert.Equal(elements, Steps(markup).Select(s => s.Split(' ')[0]));
            var control = Array.FindIndex(elements, e => e.StartsWith("AMOBJECT"));
            Assert.Equal("Orders - 100%% done", Attribute(markup, control, "WINDOWTITLE"));
            // Expects each percent sign in the properties to be doubled, and the Value property to
            // be written without its text.
            Assert.Equal("+Class=Custom;+Name=50%% off;-Value=", Attribute(markup, control, "OBJECTPROPERTIES"));

            var reloaded = (ControlInteractViewModel)Reload(markup);

            Assert.Equal(action, reloaded.SelectedAction);
            // The reopened content must be the same view model type, not just carry equal state.
            Assert.IsType(vm.ContentContext.GetType(), reloaded.ContentContext);
            Assert.Equal(state(vm.ContentContext), state(reloaded.ContentContext));
            Assert.Equal(vm.StepLabel, reloaded.StepLabel);
            Assert.True(reloaded.IsControlPropertiesValid());
            Assert.True(reloaded.Validate());
            // Saving the reopened step must give the same normalised markup as the first save.
            Assert.Equal(Steps(markup), Steps(reloaded.AMLMarkup));
        }

        [Theory]
        [InlineData(ControlInteractAction.GetItems)]
        [InlineData(ControlInteractAction.GetSelectedItems)]
        [InlineData(ControlInteractAction.GetSelectedItem)]
        public void ReopenedDatasetStepSwitchedToAVariableReopensAsAVariableStep(ControlInteractAction action)
        {
            var vm = Record(new AnyNode());
            vm.SelectedAction = action;
            // dynamic lets one body set the same-named storage properties on the content types of
            // all three actions.
            dynamic content = vm.ContentContext;
            content.StoreVariableType = StoreVariableType.Dataset;
            content.DatasetName = "rows";

            // The first save is a dataset step; after switching to a variable, the second save
            // must be reopened as a variable step with its name.
            var reloaded = Reload(vm.AMLMarkup);
            content = reloaded.ContentContext;
            content.StoreVariableType = StoreVariableType.Variable;
            content.VariableName = "row";

            content = Reload(reloaded.AMLMarkup).ContentContext;
            Assert.Equal((StoreVariableType.Variable, "row"), ((StoreVariableType)content.StoreVariableType, (string)content.VariableName));
        }

        [Fact]
        public void MenuItemStepSelectsTheChosenEntryAndReopensAsAMenuItemStep()
        {
            var combo = new MenuNode();
            var group = new Node(("Role", "group"));
            group.Children.Add(new ItemNode("Express delivery"));
            // One entry sits directly under the combo, one inside a group, and a scroll bar is
            // included to check which nodes become entries.
            combo.Children.AddRange(new INode[] { new ItemNode("Standard"), group, new Node(("Role", "scroll bar")) });

            var vm = Record(combo);
            var menu = Assert.IsType<SelectMenuItemViewModel>(vm.ContentContext);
            // The group's entry is listed after the direct one, and the scroll bar is left out.
            Assert.Equal(new[] { "Standard", "Express delivery" }, menu.Items.Select(i => i.Label));
            // A menu-item step with no entry chosen is not valid.
            Assert.False(vm.Validate());

            menu.MenuItemSelectedCommand.Execute(menu.Items.Last());
            Assert.True(vm.Validate());
            var markup = vm.AMLMarkup;
            Assert.Equal("SelectItem", Attribute(markup, 0, "SELECTTYPE"));
            // The saved properties come from the chosen entry, not from the combo box.
            Assert.Equal("+Name=Express delivery;+Role=list item", Attribute(markup, 0, "OBJECTPROPERTIES"));

            var reloaded = (ControlInteractViewModel)Reload(markup);
            Assert.Equal(ControlInteractAction.SelectItem, reloaded.SelectedAction);
            // A reopened menu-item step offers SelectItem, GetText and MouseTo, which differs from
            // the list offered when recording the combo.
            Assert.Equal(new[] { ControlInteractAction.SelectItem, ControlInteractAction.GetText, ControlInteractAction.MouseTo }, reloaded.Actions);
            Assert.Equal("Express delivery", Assert.IsType<SelectMenuItemViewModel>(reloaded.ContentContext).MenuItem.Label);
            Assert.True(reloaded.Validate());
            Assert.Equal(Steps(markup), Steps(reloaded.AMLMarkup));
        }

        [Theory]
        [InlineData("AMOBJECTFOCUS")]
        [InlineData("AMOBJECTPRESS")]
        public void SavedFocusOrPressStepReopensAndSavesAsItWas(string element)
        {
            // Hand-written markup whose element is neither the move nor the menu step saved in the
            // other tests; its label comes from StepLabel in the recorder properties.
            var markup = $"<{element} WINDOWTITLE=\"Orders\" ISFILTEREDBYWINDOWTITLE=\"True\" OBJECTPROPERTIES=\"+Name=OK\" AM_RECORDERPROPERTIES=\"StepID=7,StepLabel=OK\" />";

            var reloaded = (ControlInteractViewModel)Reload(markup);

            Assert.Equal(ControlInteractAction.MouseTo, reloaded.SelectedAction);
            Assert.Equal("OK", reloaded.StepLabel);
            var saved = Steps(reloaded.AMLMarkup);
            // The step must be saved back under its own element with its properties unchanged.
            Assert.Equal(element, saved.Single().Split(' ')[0]);
            Assert.Contains("OBJECTPROPERTIES=+Name=OK", saved[0]);
        }

        [Fact]
        public void ConditionalActionsNeedAnExpressionAndAMenuItemStepAnEntry()
        {
            var vm = Record(new AnyNode());
            // AnyNode starts on its first offered action, whose content has no entry chosen and
            // reports exactly one error.
            Assert.False(vm.Validate());
            Assert.Equal("Specify an item.", Assert.Single(vm.ContentContext.ValidationErrors));

            // Each conditional action with no expression set must fail with a single error.
            foreach (var action in new[] { ControlInteractAction.SelectIf, ControlInteractAction.CheckIf, ControlInteractAction.UncheckIf })
            {
                vm.SelectedAction = action;
                Assert.False(vm.Validate());
                Assert.Single(vm.ContentContext.ValidationErrors);
            }
        }

        public static IEnumerable<object[]> Positions()
        {
            // Screen point 415, 325 lies at 15, 25 inside the window; with a window, a focus step
            // comes first and the coordinates are shown relative to it.
            yield return new object[] { new Window { Title = "Orders - 100% done" }, MouseClickType.SingleClick, new[] { "AMWINDOWFOCUS", "AMMOUSEMOVE", "AMMOUSECLICK" }, "15, 25" };
            // With no title, the window is matched by class; click None leaves only focus and
            // move.
            yield return new object[] { new Window { Title = null, Class = "OrdersWnd" }, MouseClickType.None, new[] { "AMWINDOWFOCUS", "AMMOUSEMOVE" }, "15, 25" };
            // Without a window only screen positioning is offered, and the screen coordinates are
            // shown and saved.
            yield return new object[] { null, MouseClickType.HoldButton, new[] { "AMMOUSEMOVE", "AMMOUSECLICK" }, "415, 325" };
        }

        [Theory]
        [MemberData(nameof(Positions))]
        public void PositionStepMovesRelativeToTheWindowUnderThePointAndReopensAsSaved(IWindow window, MouseClickType click, string[] elements, string coordinates)
        {
            // Arguments are the screen x and y, the window under the point, and the point's x and
            // y within that window.
            var vm = new PositionViewModel(415, 325, window, 15, 25, m_Coordinator, m_Messenger, m_Services, m_Services);
            Assert.Equal(coordinates, vm.MouseCoordinates);
            // A window adds a second positioning option besides the screen.
            Assert.Equal(window == null ? 1 : 2, vm.MousePositioningOptions.Count);
            ((MoveToPointViewModel)vm.ContentContext).SelectedClickAction = click;
            var markup = vm.AMLMarkup;

            Assert.Equal(elements, Steps(markup).Select(s => s.Split(' ')[0]));
            // The title is checked only for the case that has one, where its percent sign must be
            // doubled.
            if (window?.Title != null)
                Assert.Equal("Orders - 100%% done", Attribute(markup, 0, "WINDOWTITLE"));

            var reloaded = (PositionViewModel)Reload(markup);

            Assert.Equal(vm.SelectedMousePositioning, reloaded.SelectedMousePositioning);
            Assert.Equal(coordinates, reloaded.MouseCoordinates);
            Assert.Equal(click, ((MoveToPointViewModel)reloaded.ContentContext).SelectedClickAction);
            Assert.Equal(Steps(markup), Steps(reloaded.AMLMarkup));
            // Reopening a second time must still give the same steps, so the round trip stays
            // stable.
            Assert.Equal(Steps(markup), Steps(Reload(reloaded.AMLMarkup).AMLMarkup));
        }

        [Fact]
        public void PositionStepSwitchedToScreenMovesToTheScreenPointWithoutFocusingTheWindow()
        {
            var vm = new PositionViewModel(415, 325, new Window { Title = "Orders" }, 15, 25, m_Coordinator, m_Messenger, m_Services, m_Services);

            // Switching to Screen must drop the window focus step and save the screen coordinates.
            vm.SelectedMousePositioning = MousePositioning.Screen;

            var markup = vm.AMLMarkup;
            // The default click action still writes a click step after the move.
            Assert.Equal(new[] { "AMMOUSEMOVE", "AMMOUSECLICK" }, Steps(markup).Select(s => s.Split(' ')[0]));
            Assert.Equal(new[] { "Screen", "415", "325" }, new[] { "MOUSEPOSITIONING", "X", "Y" }.Select(k => Attribute(markup, 0, k)));
        }
    }
}
