/*
 * Tests the web recorder steps without a browser. Selection events are routed to the three step
 * view models the way the workspace routes them, saved markup is reloaded the way the task loader
 * reloads it, and the two saves are compared in a canonical form. Picked builds a selection on a
 * page element and Clicked builds one on the browser's own controls. Route, Reload, Canon and
 * RoundTrip work together in the round-trip tests. Classify reaches the selector's non-public node
 * classification by reflection, so hand-built UI Automation nodes can be checked against the step
 * their target makes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using BelveNex.Accessibility;
using BelveNex.Accessibility.Toolkits.UIAutomation;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Shelob;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.Helpers.UI;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Recorder.Core.ViewModels.Web.Tabs;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace BelveNex.Recorder.Core.Tests
{
    public class WebTests
    {
        /// <summary>
        /// The session name used by every Picked and Clicked selection, and the one the
        /// open-session test expects the selector to follow with Web Session 2.
        /// </summary>
        private const string Session = "Web Session 1";
        private readonly RecorderPluginCoordinator m_Coordinator = new RecorderPluginCoordinator();
        /// <summary>
        /// Every step built in a test shares this selector, so session markers and renames made
        /// through one step are seen by the others.
        /// </summary>
        private readonly IWebSelector m_Selector = new WebSelector();
        private readonly IMessenger m_Messenger = new Messenger();
        private readonly IExceptionManager m_Exceptions = new Rethrow();
        private readonly IHelpManager m_Help = new NoHelp();

        public WebTests()
        {
            TestServices.Register();
            // Locks the shared container so that the registration check and the registration
            // happen together.
            lock (SimpleIoc.Default)
            {
                // The web steps only hold the dialog service, and an implementation cannot be
                // written here: its members name WPF types, which are not on this platform.
                if (!SimpleIoc.Default.IsRegistered<IDialogService>())
                    SimpleIoc.Default.Register<IDialogService>(() => null);
            }
        }

        /// <summary>
        /// Rethrows the reported exception with its original stack trace, so an error a view model
        /// would only report fails the test at the call that caused it.
        /// </summary>
        private sealed class Rethrow : IExceptionManager
        {
            public void HandleException(string caption, Exception ex) => ExceptionDispatchInfo.Throw(ex);
        }

        private sealed class NoHelp : IHelpManager
        {
            public void OpenTopic(HelpTopics topic) { }
            public void OpenTopic(int helpId) { }
        }

        /// <summary>
        /// Attributes come as alternating names and values. For example, ("class", "nav", "href",
        /// "/cart") gives i = 0 and 1, mapping class to nav and href to /cart. An unpaired trailing
        /// name is dropped by the integer division.
        /// </summary>
        private static BrowserSelectionEndedEventArgs Picked(string tag, params string[] attributes) => new BrowserSelectionEndedEventArgs
        {
            SessionName = Session,
            Target = BrowserInteractionTarget.WebView,
            Element = new LocatedElement(tag, Enumerable.Range(0, attributes.Length / 2).ToDictionary(i => attributes[2 * i], i => attributes[2 * i + 1]), "frame/0"),
        };

        /// <summary>
        /// A click on the browser's own controls carries only the session, the target and, when
        /// given, the title of the tab involved.
        /// </summary>
        private static BrowserSelectionEndedEventArgs Clicked(BrowserInteractionTarget target, string tabTitle = null) =>
            new BrowserSelectionEndedEventArgs { SessionName = Session, Target = target, SelectedTabTitle = tabTitle };

        // The step the workspace makes of a selection (WorkspaceViewModel.WebSelector_SelectionEnded).
        private StepViewModelBase Route(BrowserSelectionEndedEventArgs args)
        {
            // A page element makes a document step, a tab selection makes a tab step, any other
            // known target makes a browser step, and Undefined makes none.
            if (args.Target == BrowserInteractionTarget.WebView)
                return new WebDocumentViewModel(args, m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help);
            if (args.Target == BrowserInteractionTarget.TabSelected || args.Target == BrowserInteractionTarget.NewTabSelected)
                return new WebBrowserTabViewModel(args, m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help);
            return args.Target != BrowserInteractionTarget.Undefined ? new WebBrowserViewModel(args, m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help) : null;
        }

        // The step AmlService.CreateStepViewModel makes of saved markup: a create-variable step is
        // grouped with the step after it, whose parameter decides the view model.
        private StepViewModelBase Reload(string markup)
        {
            // Lines are trimmed and blank ones dropped, so the split works whether lines end in a
            // bare line feed or in a carriage return and line feed.
            var steps = markup.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(l => new ExecutableStep { Aml = l }).ToList();
            // A line that matches no activity gives null, as the coordinator test shows. Null
            // falls through every check below to the browser view model.
            var param = AmPluginComponent.CreateParam(steps.Last().Aml);
            var info = m_Coordinator.GetActivityInfo(param);
            // Document activities are checked as a list. Open-session and switch-tab are single
            // activities, and everything else becomes a browser step.
            if (m_Coordinator.WebDocumentList.Contains(info))
                return new WebDocumentViewModel(param, steps, m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help);
            if (info == m_Coordinator.WebOpenSessionActivityInfo)
                return new WebOpenBrowserViewModel(param, steps, m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help);
            if (info == m_Coordinator.WebSwitchTabActivityInfo)
                return new WebBrowserTabViewModel(param, steps, m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help);
            return new WebBrowserViewModel(param, steps, m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help);
        }

        // Each step as its element and sorted attributes, without the recorder properties and empty values.
        private static string[] Canon(string markup) => markup.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line =>
        {
            // Each line must be one complete XML element, or Parse throws.
            var element = XElement.Parse(line);
            // The element name comes first, then the attributes as name="value" text in ordinal
            // order. For example, <A Z="1" B="" C="2" /> becomes A C="2" Z="1", so two saves
            // compare equal even when attribute order differs.
            return element.Name + " " + string.Join(" ", element.Attributes().Where(a => a.Name != "AM_RECORDERPROPERTIES" && a.Value.Length > 0).Select(a => a.ToString()).OrderBy(a => a, StringComparer.Ordinal));
        }).ToArray();

        // Saves the step, loads it back as the task file would, and checks that it saves the same.
        private T RoundTrip<T>(StepViewModelBase step, params string[] expected) where T : WebSessionContentViewModel
        {
            // An expected string only has to appear inside some canonical line. It can name an
            // element, a whole attribute or only an attribute name such as ID=.
            var saved = Canon(step.AMLMarkup);
            foreach (var attribute in expected)
                Assert.Contains(saved, s => s.Contains(attribute));
            // Loading the saved markup and saving it again must give the same canonical lines, so
            // a load neither loses nor changes anything set in the editor.
            var reloaded = Reload(step.AMLMarkup);
            Assert.Equal(saved, Canon(reloaded.AMLMarkup));
            // IsAssignableFrom lets a caller ask for a base content type when the concrete editor
            // differs from case to case.
            var content = Assert.IsAssignableFrom<T>(reloaded.ContentContext);
            // The session name is compared between the original and reloaded editors, since Canon
            // alone does not prove the editor picked it up.
            Assert.Equal(((WebSessionContentViewModel)step.ContentContext).WebSessionName, content.WebSessionName);
            return content;
        }

        [Fact]
        public void WebSessionIsOpenedAsAnOpenBrowserStep()
        {
            // An open step takes its session name, browser type and start address directly rather
            // than from a selection.
            var open = new WebOpenBrowserViewModel(Session, BrowserType.Firefox, "https://shop.example/", m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help);

            // FINISHLOADING is expected to be True although this test never sets it.
            var content = RoundTrip<OpenSessionViewModel>(open, "AMBROWSEROPEN", "BROWSERTYPE=\"Firefox\"", "URL=\"https://shop.example/\"", $"SESSION=\"{Session}\"", "FINISHLOADING=\"True\"");
            Assert.Equal((BrowserType.Firefox, "https://shop.example/"), (content.SelectedBrowser, content.WebSessionUrl));
            // Once this session's open step exists, the selector offers Web Session 2 as the next
            // name.
            Assert.Equal("Web Session 2", m_Selector.GetRecorderNextSessionName());
        }

        [Theory]
        [InlineData(MouseWebClickType.SingleClick, MouseButtonClicked.LeftButton, "Click", "Left")]
        [InlineData(MouseWebClickType.DoubleClick, MouseButtonClicked.RightButton, "DoubleClick", "Right")]
        [InlineData(MouseWebClickType.HoldButton, MouseButtonClicked.LeftButton, "Down", "Left")]
        [InlineData(MouseWebClickType.ReleaseButton, MouseButtonClicked.RightButton, "Up", "Right")]
        public void PickedElementIsClicked(MouseWebClickType clickType, MouseButtonClicked button, string mode, string buttonMode)
        {
            // A link picked on the page opens on the click editor.
            var step = (WebDocumentViewModel)Route(Picked("a", "class", "nav", "href", "/cart"));
            var click = Assert.IsType<ClickViewModel>(step.ContentContext);
            click.SelectedClickType = clickType;
            click.SelectedButton = button;

            // The picked element is saved as an attribute count plus numbered name and value
            // pairs. Here there are 2, with class at index 0 and the href value /cart at index 1,
            // following the order passed to Picked.
            var loaded = RoundTrip<ClickViewModel>(step, "AMBROWSERCLICK", $"CLICKACTIONMODE=\"{mode}\"", $"BTNTOCLICKMODE=\"{buttonMode}\"",
                "ATTRIBUTES=\"2\"", "ATTRIBUTE0NAME=\"class\"", "ATTRIBUTE1VALUE=\"/cart\"", "TAG=\"a\"");
            Assert.Equal((clickType, button), (loaded.SelectedClickType, loaded.SelectedButton));
        }

        [Theory]
        [InlineData(StoreVariableType.Variable, 2)]
        [InlineData(StoreVariableType.Dataset, 1)]
        public void ElementValueIsReadIntoAVariableOrADataset(StoreVariableType store, int stepCount)
        {
            // A span opens on the get-value editor. Both names are filled so that only the chosen
            // store type decides which one is saved.
            var step = (WebDocumentViewModel)Route(Picked("span", "id", "price"));
            var get = Assert.IsType<GetValueViewModel>(step.ContentContext);
            get.StoreVariableType = store;
            get.VariableName = "price";
            get.DatasetName = "prices";

            var loaded = RoundTrip<GetValueViewModel>(step, "AMBROWSERGET", "ID=\"price\"");
            // Storing into a variable writes two step lines and storing into a dataset writes one,
            // which is why Reload keys on the last line.
            Assert.Equal(stepCount, Canon(step.AMLMarkup).Length);
            Assert.Equal(store, loaded.StoreVariableType);
            // Only the name that matches the store type is compared.
            Assert.Equal(store == StoreVariableType.Variable ? "price" : "prices", store == StoreVariableType.Variable ? loaded.VariableName : loaded.DatasetName);
        }

        [Theory]
        [InlineData("secret", "secret", false)]
        [InlineData("AM0x5f3aME", "(disguised value)", true)]
        public void ElementValueIsSetAndADisguisedValueIsKept(string value, string shown, bool disguised)
        {
            // Setting SelectedAction replaces ContentContext with the set-value editor before the
            // value is typed.
            var step = (WebDocumentViewModel)Route(Picked("input", "name", "user", "type", "text"));
            step.SelectedAction = WebDocumentInteractAction.SetValue;
            ((SetValueViewModel)step.ContentContext).NewValue = value;

            // The value is saved to NEWVALUE exactly as entered in both cases. On reload, the
            // second value comes back as "(disguised value)" with DisguiseValue set, while the
            // plain value loads as typed.
            var loaded = RoundTrip<SetValueViewModel>(step, "AMBROWSERSET", $"NEWVALUE=\"{value}\"");
            Assert.Equal((shown, disguised), (loaded.NewValue, loaded.DisguiseValue));
        }

        [Theory]
        [InlineData(WebDocumentInteractAction.Check, "Check", null)]
        [InlineData(WebDocumentInteractAction.Uncheck, "Uncheck", null)]
        [InlineData(WebDocumentInteractAction.Toggle, "Toggle", null)]
        [InlineData(WebDocumentInteractAction.CheckIf, "CheckIf", "CHECKIFTEXT")]
        [InlineData(WebDocumentInteractAction.UncheckIf, "UncheckIf", "UNCHECKIFTEXT")]
        public void CheckboxIsSetOptionallyOnACondition(WebDocumentInteractAction action, string mode, string conditionKey)
        {
            // A checkbox input opens on Check. The expression is set in every case, but only the
            // two conditional modes save it, and the others reload with a null Expression.
            var step = (WebDocumentViewModel)Route(Picked("input", "id", "terms", "type", "checkbox"));
            Assert.Equal(WebDocumentInteractAction.Check, step.SelectedAction);
            step.SelectedAction = action;
            ((CheckboxViewModel)step.ContentContext).Expression = "[agree] = 1";

            var loaded = RoundTrip<CheckboxViewModel>(step, "AMBROWSERCHECK", $"CHECKACTIONMODE=\"{mode}\"", conditionKey == null ? "ID=" : $"{conditionKey}=\"[agree] = 1\"");
            // The action is checked on the reloaded step itself as well as on its editor.
            Assert.Equal(action, ((WebDocumentViewModel)Reload(step.AMLMarkup)).SelectedAction);
            Assert.Equal(action, loaded.SelectedAction);
            Assert.Equal(conditionKey == null ? null : "[agree] = 1", loaded.Expression);
        }

        [Theory]
        [InlineData(SelectListItemSelectionMode.WithText, SelectListItemWithTextSelectionMode.Last, "LastWithGivenText", "Blue")]
        [InlineData(SelectListItemSelectionMode.WithText, SelectListItemWithTextSelectionMode.All, "AllWithGivenText", "Blue")]
        [InlineData(SelectListItemSelectionMode.AtIndex, SelectListItemWithTextSelectionMode.First, "AtGivenIndex", "2")]
        [InlineData(SelectListItemSelectionMode.AllItems, SelectListItemWithTextSelectionMode.First, "AllItems", null)]
        public void ListItemIsSelectedByTextIndexOrAll(SelectListItemSelectionMode mode, SelectListItemWithTextSelectionMode textMode, string binderMode, string param)
        {
            // Text and index are both filled, so each case shows which one the mode saves. The
            // text modes save Blue as ACTIONPARAM and the index mode saves 2, while all-items is
            // checked only for the element name.
            var step = (WebDocumentViewModel)Route(Picked("select", "name", "colour"));
            var select = Assert.IsType<SelectItemViewModel>(step.ContentContext);
            select.SelectListItemSelectionMode = mode;
            select.SelectListItemWithTextSelectionMode = textMode;
            select.Text = "Blue";
            select.Index = "2";

            // Each selection mode is saved under its own SELECTIONMODE name, for example AtIndex
            // as AtGivenIndex, and must reload as the same pair of modes.
            var loaded = RoundTrip<SelectItemViewModel>(step, "AMBROWSERSELECTLISTITEM", $"SELECTIONMODE=\"{binderMode}\"", param == null ? "NAME=\"colour\"" : $"ACTIONPARAM=\"{param}\"");
            Assert.Equal((mode, textMode), (loaded.SelectListItemSelectionMode, loaded.SelectListItemWithTextSelectionMode));
        }

        [Fact]
        public void TableAroundThePickedCellIsExtracted()
        {
            // The selection carries a parent table element. The table action must be offered, and
            // the saved step targets that table, id prices, rather than the picked cell.
            var args = Picked("td", "class", "cell");
            args.ParentTableElement = new LocatedElement("table", new Dictionary<string, string> { ["id"] = "prices" }, "frame/0");
            var step = (WebDocumentViewModel)Route(args);
            Assert.Contains(WebDocumentInteractAction.Table, step.Actions);
            step.SelectedAction = WebDocumentInteractAction.Table;
            ((ExtractTableViewModel)step.ContentContext).DatasetName = "prices";

            var loaded = RoundTrip<ExtractTableViewModel>(step, "AMBROWSEREXTRACTTABLE", "ID=\"prices\"", "DATASETNAME=\"prices\"");
            Assert.Equal("prices", loaded.DatasetName);
        }

        [Theory]
        [InlineData(BrowserInteractionTarget.GoBack, typeof(NavigateBackViewModel), "AMBROWSERBACK")]
        [InlineData(BrowserInteractionTarget.GoForward, typeof(NavigateForwardViewModel), "AMBROWSERFORWARD")]
        [InlineData(BrowserInteractionTarget.Refresh, typeof(NavigateReloadViewModel), "AMBROWSERREFRESH")]
        [InlineData(BrowserInteractionTarget.Address, typeof(UrlSetViewModel), "URL=\"https://shop.example/cart\"")]
        [InlineData(BrowserInteractionTarget.NewTab, typeof(NewTabViewModel), "URL=\"https://shop.example/cart\"")]
        [InlineData(BrowserInteractionTarget.CloseTab, typeof(CloseSessionViewModel), "AMBROWSERCLOSE")]
        [InlineData(BrowserInteractionTarget.TabSelected, typeof(WebTabViewModel), "VALUE=\"Cart\"")]
        [InlineData(BrowserInteractionTarget.NewTabSelected, typeof(WebTabViewModel), "SEARCHBY=\"Title\"")]
        public void BrowserClickBecomesItsBrowserStep(BrowserInteractionTarget target, Type contentType, string expected)
        {
            // Every target is clicked with the tab title Cart. A selected tab saves it as VALUE,
            // while a newly selected tab is checked for SEARCHBY Title.
            var step = Route(Clicked(target, "Cart"));
            Assert.IsType(contentType, step.ContentContext);
            // A URL is set so that the address and new-tab steps have one to save.
            if (step.ContentContext is UrlSetViewModel urlSet) urlSet.DestinationUrl = "https://shop.example/cart";
            if (step.ContentContext is NewTabViewModel newTab) newTab.WebTabUrl = "https://shop.example/cart";

            var loaded = RoundTrip<WebSessionContentViewModel>(step, $"SESSION=\"{Session}\"", expected);
            Assert.IsType(contentType, loaded);
        }

        [Fact]
        public void UrlIsReadIntoAVariableAndTabIsSwitchedByItsDomain()
        {
            // A browser step made from any target can switch its action. GetUrl is saved as a
            // variable step that names page both as the variable and as the result.
            var step = (WebBrowserViewModel)Route(Clicked(BrowserInteractionTarget.GoBack));
            step.SelectedAction = WebBrowserInteractAction.GetUrl;
            ((UrlGetViewModel)step.ContentContext).VariableName = "page";
            Assert.Equal("page", RoundTrip<UrlGetViewModel>(step, "AMVARIABLE", "VARIABLENAME=\"page\"", "RESULTVARIABLE=\"page\"").VariableName);

            // Changing the tab search from title to domain must survive the round trip.
            var tab = Route(Clicked(BrowserInteractionTarget.TabSelected, "Cart"));
            ((WebTabViewModel)tab.ContentContext).SearchBy = WebBrowserTabSearch.Domain;
            Assert.Equal(WebBrowserTabSearch.Domain, RoundTrip<WebTabViewModel>(tab, "SEARCHBY=\"Domain\"").SearchBy);
        }

        /// <summary>
        /// The explicit parameter types pick the GetBrowserInteractionTarget overload that takes an
        /// INode and a BrowserType.
        /// </summary>
        private static BrowserInteractionTarget Classify(IWebSelector selector, UANode node, BrowserType browser)
        {
            var classify = typeof(WebSelector).GetMethod("GetBrowserInteractionTarget", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(INode), typeof(BrowserType) });
            return (BrowserInteractionTarget)classify.Invoke(selector, new object[] { node, browser });
        }

        /// <summary>
        /// Builds a UI Automation node from a type value, a name and a parent path, with an
        /// optional Parent link.
        /// </summary>
        private static UANode Node(string type, string name, string parentPath, INode parent = null) => new UANode
        {
            Parent = parent,
            BrowserProperties = new[] { new AccessibleProperty("Toolkit", "UIAutomation", true), new AccessibleProperty("Type", type, true), new AccessibleProperty("Name", name, true) },
            BaseNPathProperties = new[] { new AccessibleProperty("ParentPath", parentPath, true) },
        };

        [Theory]
        [InlineData("50000", "Reload", BrowserType.Edge, typeof(NavigateReloadViewModel))]
        [InlineData("50000", "Reload", BrowserType.Chrome, typeof(NavigateReloadViewModel))]
        [InlineData("50000", "Back", BrowserType.Edge, typeof(NavigateBackViewModel))]
        [InlineData("50004", "Address and search bar", BrowserType.Chrome, typeof(UrlSetViewModel))]
        [InlineData("50000", "New Tab", BrowserType.Chrome, typeof(NewTabViewModel))]
        [InlineData("50000", "Close", BrowserType.Firefox, typeof(CloseSessionViewModel))]
        [InlineData("50019", "Cart", BrowserType.Chrome, typeof(WebTabViewModel))]
        [InlineData("50000", "", BrowserType.Chrome, typeof(WebTabViewModel))]
        [InlineData("50030", "Cart", BrowserType.Chrome, typeof(ClickViewModel))]
        public void WhatTheSelectorRecognisesReachesTheStepItMeans(string type, string name, BrowserType browser, Type contentType)
        {
            // The node's shape follows the case. A 50030 case builds a 50020 node under a 50030
            // path, and a 50019 case reuses the tab node. An empty name builds a child of the tab
            // under the tab's path, and the rest sit under a 50032/50021 path.
            var tab = Node("50019", "Cart", "50032/50018/50019");
            var node = type == "50030" ? Node("50020", name, "50032/50030")
                : type == "50019" ? tab
                : name == "" ? Node(type, name, "50032/50018/50019", tab)
                : Node(type, name, "50032/50021");

            // The classified target goes through Route the way a selection would. A WebView target
            // is given an element so that the document step can be built.
            var args = Clicked(Classify(m_Selector, node, browser), "Cart");
            if (args.Target == BrowserInteractionTarget.WebView)
                args.Element = new LocatedElement("button", new Dictionary<string, string> { ["id"] = "buy" }, "");
            Assert.IsType(contentType, Route(args).ContentContext);

            // A node named Bookmarks gives Undefined for every browser, and building a browser
            // step from Undefined throws NotSupportedException.
            Assert.Equal(BrowserInteractionTarget.Undefined, Classify(m_Selector, Node("50000", "Bookmarks", "50032"), browser));
            Assert.Throws<NotSupportedException>(() => new WebBrowserViewModel(Clicked(BrowserInteractionTarget.Undefined), m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help));
        }

        [Fact]
        public void RenamedSessionIsFollowedByItsStepsAndASingleStepRunOpensItFirst()
        {
            // Three steps share Session and one uses Other. The back step is made from reloaded
            // markup, to show that a rename reaches loaded steps too.
            var open = new WebOpenBrowserViewModel(Session, BrowserType.Chrome, "https://shop.example/", m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help);
            var click = Route(Picked("button", "id", "buy"));
            var back = Reload(Route(Clicked(BrowserInteractionTarget.GoBack)).AMLMarkup);
            var other = Route(new BrowserSelectionEndedEventArgs { SessionName = "Other", Target = BrowserInteractionTarget.Refresh });
            // Session gets marker A and Other gets B, and a page step shows its marker.
            Assert.Equal(("A", "B", true), (m_Selector.GetSessionMarker(Session), m_Selector.GetSessionMarker("Other"), ((WebSessionContentViewModel)click.ContentContext).ShowSessionMarker));

            ((WebSessionContentViewModel)back.ContentContext).WebSessionName = "Shop";

            // Renaming through one step's editor renames the session in the selector, so all three
            // Session steps report Shop while the Other step keeps its name.
            Assert.All(new[] { open, click, back }, s => Assert.Equal("Shop", ((IWebSession)s.ContentContext).SessionName));
            Assert.Equal("Other", ((IWebSession)other.ContentContext).SessionName);
            // Shop takes over marker A, and the old name now gets ?.
            Assert.Equal(("A", "?"), (m_Selector.GetSessionMarker("Shop"), m_Selector.GetSessionMarker(Session)));

            // Before the reset the click runs alone. After ResetRuntime(true), its run-time markup
            // first opens the session at its start address and then clicks, both under the new
            // name.
            Assert.Equal(new[] { "AMBROWSERCLICK" }, Canon(click.RunTimeAMLMarkup).Select(s => s.Split(' ')[0]));
            m_Coordinator.ResetRuntime(true);
            var run = Canon(click.RunTimeAMLMarkup);
            Assert.Equal(new[] { "AMBROWSEROPEN", "AMBROWSERCLICK" }, run.Select(s => s.Split(' ')[0]));
            Assert.All(run, s => Assert.Contains("SESSION=\"Shop\"", s));
            Assert.Contains("URL=\"https://shop.example/\"", run[0]);
            // A step in a session with no open step still runs as a single line after the reset.
            Assert.Single(Canon(other.RunTimeAMLMarkup));
        }

        [Fact]
        public void MissingRequiredValuesAreReported()
        {
            // A URL of only a space fails with exactly one message, and setting a URL clears it.
            var open = (OpenSessionViewModel)new WebOpenBrowserViewModel(Session, BrowserType.Chrome, " ", m_Selector, m_Coordinator, m_Messenger, m_Exceptions, m_Help).ContentContext;
            Assert.False(open.Validate());
            Assert.Equal(new[] { "Specify a URL." }, open.ValidationErrors);
            open.WebSessionUrl = "https://shop.example/";
            Assert.True(open.Validate());
            Assert.Empty(open.ValidationErrors);

            // A selected tab with an empty title fails validation and flags its value as invalid.
            var tab = (WebTabViewModel)Route(Clicked(BrowserInteractionTarget.TabSelected, "")).ContentContext;
            Assert.False(tab.Validate());
            Assert.True(tab.IsValueInvalid);

            // UncheckIf needs an expression, and none is given here.
            var check = (WebDocumentViewModel)Route(Picked("input", "type", "checkbox"));
            check.SelectedAction = WebDocumentInteractAction.UncheckIf;
            Assert.False(check.ContentContext.Validate());

            // A select picked with no attributes and no index set fails in at-index mode but
            // passes in all-items mode.
            var select = (SelectItemViewModel)Route(Picked("select")).ContentContext;
            select.SelectListItemSelectionMode = SelectListItemSelectionMode.AtIndex;
            Assert.False(select.Validate());
            select.SelectListItemSelectionMode = SelectListItemSelectionMode.AllItems;
            Assert.True(select.Validate());
        }
    }
}
