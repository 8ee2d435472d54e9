/*
 * Lets the user point at a control in a browser window driven by a WebDriver session and reports
 * what was picked. It also keeps a registry of recorder web sessions, each with a one-character
 * marker. StartSelection scans WebDriver data files for browser windows with live sessions and
 * attaches global mouse and keyboard hooks. Mouse moves, at most one per second, hit-test the
 * point under the cursor on a pool task. They attach a Selenium adapter to a known window, sort
 * the node into web content or a browser control, and outline it. A click detaches the hooks and
 * raises SelectionEnded with the element and its match indices; Escape raises it with null.
 */
#region Imports

using BelveNex.Accessibility;
using BelveNex.Accessibility.Toolkits.UIAutomation;
using BelveNex.Accessibility.UI;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Utilities.WinApi;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Utilities.WinApi.GlobalHook;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using CharacterSet = System.Runtime.InteropServices.CharSet;

#endregion


namespace BelveNex.Recorder.Core.Helpers
{
    /// <summary>
    /// Facilitates selection of user interface controls based
    /// on user actions (executed on external processes). Once
    /// an object is selected, a <see cref="SelectionEnded"/>
    /// event is raised to notify listeners of the selection.
    /// Essentially, this class is stateful.
    /// </summary>    
    // ReSharper disable once UnusedMember.Global    
    class WebSelector : IWebSelector
    {
        #region Fields

        /// <summary>
        /// Outline colour used when the hovered node is outside web content but classified
        /// Undefined, so its selectability flag stays false.
        /// </summary>
        private static readonly Color NonSelectableObjectColor = Color.Red;

        /// <summary>
        /// Replaces the red outline only when the SelectionChanged handlers marked the hovered node
        /// selectable.
        /// </summary>
        private static readonly Color SelectableObjectColor = Color.LightGreen;

        /// <summary>
        ///  Session Management
        ///  Store active session and their attached the webdriver
        /// </summary>        
        private readonly Dictionary<string, SessionObject> m_Sessions = new Dictionary<string, SessionObject>();

        /// <summary>
        /// Groups every IWebSession registered under one key, together with the marker drawn when
        /// that key was first added. RenameSessions moves the whole group to a new key and keeps
        /// its marker.
        /// </summary>
        private class SessionObject
        {
            #region Fields

            private readonly List<IWebSession> m_Sessions = new List<IWebSession>();
            #endregion


            #region Constructors

            /// <summary>
            /// A group is always created holding one session, and DeleteSession drops a group once
            /// its list empties. GetRecorderNextSessionName reads Sessions[0] of each group.
            /// </summary>
            public SessionObject(string marker, IWebSession session)
            {
                Marker = marker;
                m_Sessions.Add(session);
            }
            #endregion


            #region Properties
            /// <summary>
            /// Exposes the backing list itself, so AddSession and DeleteSession change the group's
            /// contents through it.
            /// </summary>
            public IList<IWebSession> Sessions => m_Sessions;

            public string Marker { get; set; }
            #endregion

        }

        /// <summary>
        /// Browser windows with a readable WebDriver data file, keyed by main window handle.
        /// LoadAvailableBrowsers rebuilds it. SynchronizeAt attaches only to windows found here,
        /// and the selection code reads browser type and session details from it.
        /// </summary>
        private readonly Dictionary<nint, BrowserInfoConstruct> m_AvailableBrowsers = new Dictionary<nint, BrowserInfoConstruct>();
        /// <summary>
        /// Pool of markers, consumed from the front by GetNextMarker. A deleted session's marker is
        /// not put back.
        /// </summary>
        private List<string> m_Sessionmarkers = new List<string>();
        /// <summary>
        /// Only ever incremented, so GetRecorderNextSessionName never offers the same number twice
        /// within one instance.
        /// </summary>
        private int _sessionCounter = 0;
        /// <summary>
        /// Set by SynchronizeAt when the pointer enters a known browser window. It is not cleared
        /// when CurrentWindow is disposed.
        /// </summary>
        protected BelveNex.Plugins.Dissection.Shelob.Adapters.BrowserAdapter? m_CurrentAdapter;
        // Guards the current window, adapter and highlight between hover tasks and the click.
        private readonly object m_SyncLock = new object();

        #endregion






        #region Constructors

        public WebSelector()
        {
            Engine.Initialize();

            HR = new HighlightRectangle();
            WinCursor = new WindowCursor();

            // Subscribing in the constructor, before any caller can add a handler, makes this
            // class's selectability check run first on every hit-test.
            SelectionChanged += ControlSelector_SelectionChanged;
            SupportedEngines = AccessibilityEngine.UIAutomation;

            // Codes 97 to 122 upper-cased give A to Z. With 0 to 9 and a to z added below, the
            // pool holds 62 markers, and "A" is handed out first.
            m_Sessionmarkers.AddRange(Enumerable.Range(97, 26).Select(i => ((char)i).ToString().ToUpperInvariant()).ToArray());
            m_Sessionmarkers.AddRange(Enumerable.Range(48, 10).Select(i => ((char)i).ToString()).ToArray()); // 0 ~ 9
            m_Sessionmarkers.AddRange(Enumerable.Range(97, 26).Select(i => ((char)i).ToString()).ToArray());

            // Starting the clock here means mouse moves within the first second after construction
            // are ignored by the throttle in HookManager_MouseMove.
            LastSynchronizeAt = DateTime.Now;

        }
        #endregion


        #region Properties

        /// <summary>
        /// Windows are looked up through UI Automation only, both when scanning browsers and when
        /// hit-testing.
        /// </summary>
        private AccessibilityEngine SupportedEngines { get; set; }





        /// <summary>
        /// On-screen outline drawn by SynchronizeAt. It is hidden after a click, on Escape, or when
        /// no outline applies.
        /// </summary>
        private HighlightRectangle HR { get; set; }

        /// <summary>
        /// Browser window under the pointer, set only for handles present in m_AvailableBrowsers.
        /// It is disposed and cleared when the pointer moves to another window, after a click and
        /// on Escape.
        /// </summary>
        private IWindow? CurrentWindow { get; set; }






        /// <summary>
        /// Time of the last hover scheduled by HookManager_MouseMove, used to throttle hit-tests to
        /// one per second.
        /// </summary>
        private DateTime LastSynchronizeAt { get; set; }

        private WindowCursor WinCursor { get; set; }

        /// <summary>
        /// Last classification of the hovered or clicked node. The engine overload of
        /// GetBrowserInteractionTarget resets it to Undefined, and its callers write the result
        /// back. SynchronizeAt reads it to choose between drawing an outline and leaving web
        /// content to the page.
        /// </summary>
        private BrowserInteractionTarget Target { get; set; }

        /// <summary>
        /// Name of the tab item found during the latest classification. It is cleared at the start
        /// of each classification.
        /// </summary>
        private string? SelectedTabHeader { get; set; }
        #endregion

        #region Methods        
        /// <summary>
        /// Returns the element's 1-based position among all elements the adapter finds with the
        /// same locator, or 0 when it is the only match or is not found. The locator uses Id if
        /// present, else Name, else the tag plus every non-blank common attribute. Example: three
        /// matches with the control second gives index 1 and a result of 2; a single match gives 0.
        /// For a Selenium adapter outside Edge IE mode, the adapter's own MathcNo is returned
        /// instead.
        /// </summary>
        protected int GetMatchIndex(BelveNex.Plugins.Dissection.Shelob.LocatedElement control)
        {
            if (control == null)
            { throw new ArgumentNullException(nameof(control)); }

            // The element reference is needed only on the comparison path below, so it is required
            // only for non-Selenium adapters or Edge IE mode.
            if (!(m_CurrentAdapter is BelveNex.Plugins.Dissection.Shelob.Adapters.Selenium.SeleniumAdapter adapter) || adapter.IsEdgeIEMode)
            {
                if (control.Element == null)
                { throw new ArgumentNullException(nameof(control.Element)); }
            }



            int no = 0;
            // Never assigned, so FindElements always receives a null XPath from this method.
            string? xpath = null;

            string? id = null;
            string? name = null;
            List<BelveNex.Plugins.Dissection.Shelob.HtmlAttribute>? attributes = null;
            string? tag = null;

            // Id outranks Name, and only when both are blank is the tag-and-attribute locator
            // built.
            if (!string.IsNullOrWhiteSpace(control.Id))
            {
                id = control.Id;
            }
            else if (!string.IsNullOrWhiteSpace(control.Name))
            {
                name = control.Name;
            }

            else
            {
                attributes = new List<BelveNex.Plugins.Dissection.Shelob.HtmlAttribute>();

                if (!string.IsNullOrWhiteSpace(control.Tag))
                {
                    tag = control.Tag;
                }

                foreach (var commonAttributeName in BelveNex.Plugins.Dissection.Shelob.HtmlAttribute.SeleniumCommonAttributes)
                {
                    string attributeValue = control.GetAttribute(commonAttributeName);

                    if (string.IsNullOrWhiteSpace(attributeValue)) { continue; }

                    attributes.Add(new BelveNex.Plugins.Dissection.Shelob.HtmlAttribute { Name = commonAttributeName, Value = attributeValue });
                }

                // An attribute list with no entries is passed as null instead of as an empty list.
                if (attributes.Count == 0) { attributes = null; }

            }


            // SendTheSelection calls this only after checking that m_CurrentAdapter is not null.
            var elements = m_CurrentAdapter.FindElements(control.Path, id, name, tag, attributes, xpath);

            if (!(m_CurrentAdapter is BelveNex.Plugins.Dissection.Shelob.Adapters.Selenium.SeleniumAdapter adapter1) || adapter1.IsEdgeIEMode)
            {

                // Position is found with Equals against the selected element. Found at index 0 of
                // two gives 1, and found in a one-element result gives 0.
                var index = Array.FindIndex(elements, x => x.Equals(control.Element));
                if (index >= 0 && elements.Length != 1) no = index + 1;

            }
            else
            {
                no = control.MathcNo;
            }
            return no;
        }

        /// <summary>
        /// Pops the front marker from the pool. Once all 62 are used, every later session gets "?",
        /// the same value GetSessionMarker returns for an unknown id.
        /// </summary>
        private string GetNextMarker()
        {
            if (m_Sessionmarkers.Count > 0)
            {
                var marker = m_Sessionmarkers[0];
                m_Sessionmarkers.Remove(marker);

                return marker;
            }
            return "?";
        }

        /// <summary>
        /// Rebuilds m_AvailableBrowsers from the WebDriver directory and the running processes. Any
        /// exception, such as a missing directory or an unreadable file, ends the scan silently and
        /// keeps whatever entries were already added.
        /// </summary>
        private void LoadAvailableBrowsers()
        {
            m_AvailableBrowsers.Clear();
            try
            {
                DirectoryInfo dir = new DirectoryInfo(BelveNex.Plugins.Dissection.Shelob.Cores.Selenium.BrowserSelenium.GetWebDriverDirectory());
                // Takes every WebDriver data file, newest first. A file is matched to a window
                // when its name is "WebDriverData_<handle>.data" for that window's main handle.
                var files = dir.EnumerateFiles(string.Format("WebDriverData_{0}.data", "*")).OrderByDescending(t => t.CreationTime);
                // Pairs each process that has a main window with its process name. Only these
                // handles can be matched to a data file.
                var windowProcesses = Process.GetProcesses().Where(p => p.MainWindowHandle.ToInt32() != 0).Select(x => new ValueTuple<IntPtr, string>(x.MainWindowHandle, x.ProcessName)).ToList();

                string template = Path.Combine(BelveNex.Plugins.Dissection.Shelob.Cores.Selenium.BrowserSelenium.GetWebDriverDirectory(), "WebDriverData_{0}.data");
                foreach (FileInfo f in files)
                {
                    foreach (var windowProcess in windowProcesses)
                    {
                        // The name comparison ignores case, so the file's own casing does not
                        // affect matching.
                        if (!f.Name.Equals(Path.GetFileName(string.Format(template, windowProcess.Item1.ToString())), StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        // The file is re-read through the template built from the handle, which
                        // names this same file.
                        var content = File.ReadAllText(string.Format(template, windowProcess.Item1.ToString()), Encoding.UTF8);
                        // The file content is ";"-separated: service URL, session id, tab info,
                        // session name. A file with fewer than four parts is passed over.
                        var metas = content.Split(';');
                        if (metas.Length > 3)
                        {
                            // The window is looked up only to confirm UI Automation can wrap the
                            // handle. The using declaration disposes it at the end of this block.
                            using var window = Engine.FromWindowHandle(SupportedEngines, windowProcess.Item1);
                            if (window != null)
                            {

                                // Only Chrome, Firefox and Edge processes are accepted. Any other
                                // process is passed over, and the scan goes on.
                                var pair = BelveNex.Plugins.Dissection.Shelob.Adapters.BrowserAdapter.BrowserProcessNames.FirstOrDefault(pn => (pn.Key == BelveNex.Plugins.Dissection.Shelob.BrowserType.Chrome || pn.Key == BelveNex.Plugins.Dissection.Shelob.BrowserType.Firefox || pn.Key == BelveNex.Plugins.Dissection.Shelob.BrowserType.Edge) && pn.Value == windowProcess.Item2);
                                // Chrome is only a placeholder. A process that is not one of the
                                // three browsers hits the continue below, so the default never
                                // survives for it.
                                BelveNex.Plugins.Dissection.Shelob.BrowserType type = BelveNex.Plugins.Dissection.Shelob.BrowserType.Chrome;
                                if (!string.IsNullOrEmpty(pair.Value))
                                {
                                    type = pair.Key;
                                }
                                else
                                {
                                    continue;
                                }
                                var construct = new BrowserInfoConstruct()
                                {
                                    WindowHandle = windowProcess.Item1,
                                    WebDriverServiceUrl = metas[0],
                                    SeleniumSessionID = metas[1],
                                    SessionTabInfo = metas[2],
                                    SessionName = metas[3],
                                    BrowserType = type
                                };

                                // Only the file named for this handle matches it, so each handle
                                // is added once.
                                m_AvailableBrowsers.Add(windowProcess.Item1, construct);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Hit-tests screen point (x, y). When the window under the point changes, it removes the
        /// injected script from the old one and disposes it. If the new window is a known browser,
        /// it creates a Selenium adapter, attaches it when attachable and begins descendant
        /// selection. It then raises SelectionChanged, whose first handler sets Target and
        /// IsSelectable, and optionally draws the outline. It returns the node only when marked
        /// selectable, otherwise null.
        /// </summary>
        private INode? SynchronizeAt(int x, int y, bool enableHighlighting)
        {
            IntPtr windowHandle = Engine.WindowHandleAtPoint(x, y);
            // While the pointer stays in the same window, the existing window and adapter are
            // reused, so attaching happens once per entry into a window.
            if (CurrentWindow == null || CurrentWindow.Handle != windowHandle)
            {

                //destory
                if (CurrentWindow != null)
                {
                    // Adapters of type UrlFile skip the script removal; the window is disposed
                    // either way.
                    if (m_CurrentAdapter != null
                        && m_CurrentAdapter.BrowserType != BelveNex.Plugins.Dissection.Shelob.BrowserType.UrlFile)
                    {
                        (m_CurrentAdapter as BelveNex.Plugins.Dissection.Shelob.Adapters.Selenium.SeleniumAdapter)?.RemoveJs();
                    }

                    CurrentWindow.Dispose();
                    CurrentWindow = null;
                }

                //find
                if (windowHandle != IntPtr.Zero)
                {
                    IWindow? window = Engine.FromWindowHandle(SupportedEngines, windowHandle);
                    // A window not in m_AvailableBrowsers is disposed at once and CurrentWindow
                    // stays null, so the method returns null for it.
                    if (window != null && m_AvailableBrowsers.ContainsKey(window.Handle))
                    {
                        CurrentWindow = window;
                        m_CurrentAdapter = BelveNex.Plugins.Dissection.Shelob.Adapters.Selenium.SeleniumAdapter.Create(window.Handle);
                        // BeginSelection runs whether or not the adapter could attach.
                        if (m_CurrentAdapter.IsAttachable())
                        {
                            m_CurrentAdapter.AttachTo(window.Handle, window.Title, null);
                        }

                        m_CurrentAdapter.BeginSelection(BelveNex.Plugins.Dissection.Shelob.SelectionMode.DescendantElement);
                    }
                    else
                    {
                        window?.Dispose();
                    }
                }
            }

            if (CurrentWindow != null)
            {
                INode? node = CurrentWindow.GetAtScreenCoords(x, y);

                // IsSelectable starts false and stays false unless a handler sets it. Handlers may
                // also replace Selected.
                var evnt = new ObjectSelectionChangedEventArgs(node) { Selected = node, IsSelectable = false };

                SelectionChanged?.Invoke(this, evnt);



                // Read back from the event args because a handler may have swapped the node.
                INode? selectedNode = evnt.Selected;


                if (enableHighlighting)
                {
                    BoundingRect? highlightRect = null;
                    Color highlightColor = NonSelectableObjectColor;
                    if (selectedNode != null)
                    {
                        if (evnt.IsSelectable)
                        {
                            highlightColor = SelectableObjectColor;
                        }

                        // Web content gets no outline here; the flag set instead lets the click
                        // reach the page. insideWebview changes only when highlighting is on and a
                        // node was found.
                        if (Target != BrowserInteractionTarget.WebView)
                        {
                            insideWebview = false;
                            highlightRect = selectedNode.BoundingRectangle;
                        }
                        else
                        {
                            insideWebview = true;
                        }
                    }

                    // No rectangle means the outline is hidden, both for web content and when
                    // nothing is under the pointer.
                    if (highlightRect != null)
                    {
                        HR.SetColor(highlightColor);
                        HR.Location = new BelveNex.Utilities.WinApi.RECT(highlightRect.Left, highlightRect.Top, highlightRect.Right, highlightRect.Bottom);
                        HR.IsVisible = true;
                    }
                    else
                    {
                        HR.IsVisible = false;
                    }
                }



                // Returning null for a node that is not selectable makes SendTheSelection classify
                // the click as Undefined.
                return evnt.IsSelectable ? selectedNode : null;
            }
            else return null;
        }

        /// <summary>
        /// Picks the accessibility engine from the node's "Toolkit" property and delegates.
        /// "WindowsAccessibility" maps to Ia2, and any other value falls back to UIAutomation. A
        /// null node or a missing Toolkit property yields Undefined without touching Target or
        /// SelectedTabHeader.
        /// </summary>
        private BrowserInteractionTarget GetBrowserInteractionTarget(INode? node, BelveNex.Plugins.Dissection.Shelob.BrowserType browserType)
        {
            BrowserInteractionTarget target = BrowserInteractionTarget.Undefined;
            if (node != null)
            {
                AccessibleProperty? property = node.BrowserProperties.FirstOrDefault(p => p.Name == "Toolkit");
                if (property != null)
                {
                    AccessibilityEngine engine = AccessibilityEngine.UIAutomation;

                    switch (property.Value)
                    {
                        case "UIAutomation":
                            engine = AccessibilityEngine.UIAutomation;
                            break;

                        case "WindowsAccessibility":
                            engine = AccessibilityEngine.Ia2;
                            break;
                    }

                    target = GetBrowserInteractionTarget(engine, node, browserType);
                }
            }

            return target;
        }
        /// <summary>
        /// Checks in a fixed order: web content first (WebView), then tab items (TabSelected or
        /// NewTabSelected), then named browser controls. Anything unmatched is Undefined. For
        /// UIAutomation only types "50000" and "50004" reach the name check. For other engines,
        /// only "PushButton" and "SelectableText" reach it.
        /// </summary>
        private BrowserInteractionTarget GetBrowserInteractionTarget(AccessibilityEngine engine, INode? node, BelveNex.Plugins.Dissection.Shelob.BrowserType browserType)
        {
            // Target is reset before classifying; the callers store the returned value back into
            // it.
            BrowserInteractionTarget target = Target = BrowserInteractionTarget.Undefined;
            AccessibleProperty? property = null;
            SelectedTabHeader = null;
            if (IsSelectionInDocument(engine, node))
            {
                return BrowserInteractionTarget.WebView;
            }
            if (engine == AccessibilityEngine.UIAutomation)
            {
                UANode? uaNode = node as UANode;
                if (uaNode != null)
                {

                    AccessibleProperty? baseNPathProp = uaNode.BaseNPathProperties.FirstOrDefault(p => p.Name == "ParentPath");
                    // A parent path that contains "50019" leads to the nearest ancestor of that
                    // control type. Its "Name" becomes the tab header, and the node's own type
                    // "50000" decides NewTabSelected over TabSelected. If no such ancestor is
                    // found, the generic type check below runs instead.
                    if (baseNPathProp != null && baseNPathProp.Value.Contains("50019"))
                    {
                        UANode? tabItemNode = uaNode.GetAncestorOfControlType("50019", true);

                        if (tabItemNode != null)
                        {
                            AccessibleProperty? tabItemHeaderProp = tabItemNode.BrowserProperties.FirstOrDefault(p => p.Name == "Name");
                            SelectedTabHeader = tabItemHeaderProp != null ? tabItemHeaderProp.Value : null;

                            property = node.BrowserProperties.FirstOrDefault(p => p.Name == "Type" && p.Value == "50000");

                            if (property != null)
                            {
                                return BrowserInteractionTarget.NewTabSelected;
                            }
                            else
                                return BrowserInteractionTarget.TabSelected;
                        }
                    }
                }
                property = node.BrowserProperties.FirstOrDefault(p => p.Name == "Type" && (p.Value == "50000" || p.Value == "50004"));
            }
            else
            {
                // Non-UIA nodes are typed through Properties rather than BrowserProperties.
                property = node.Properties.FirstOrDefault(p => p.Name == "Type");
                if (property != null && property.Value == "PageTab")
                {
                    AccessibleProperty? tabHeaderProp = node.Properties.FirstOrDefault(p => p.Name == "Name");
                    SelectedTabHeader = tabHeaderProp != null ? tabHeaderProp.Value : null;
                    return BrowserInteractionTarget.TabSelected;
                }
                else
                {
                    // A child of a "PageTab" also counts as a tab selection. A push button inside
                    // it means NewTabSelected, and the tab header comes from the parent.
                    if (node.Parent != null)
                    {
                        AccessibleProperty? parentProperty = node.Parent.Properties.FirstOrDefault(p => p.Name == "Type");
                        if (parentProperty != null && parentProperty.Value == "PageTab")
                        {
                            AccessibleProperty? tabHeaderProp = node.Parent.Properties.FirstOrDefault(p => p.Name == "Name");
                            SelectedTabHeader = tabHeaderProp != null ? tabHeaderProp.Value : null;

                            if (property?.Value == "PushButton")
                            {
                                return BrowserInteractionTarget.NewTabSelected;
                            }
                            else
                                return BrowserInteractionTarget.TabSelected;
                        }
                    }

                    if (property != null && property.Value != "PushButton" && property.Value != "SelectableText")
                    {
                        property = null;
                    }
                }
            }

            // Names are compared exactly and case-sensitively. Example: a push button named "Back"
            // gives GoBack, while one named "Home" stays Undefined and is not selectable.
            if (property != null)
            {
                property = node.BrowserProperties.FirstOrDefault(p => p.Name == "Name");
                if (property != null)
                {
                    // A control named "Reload" is treated as Refresh, in Edge as in the other
                    // browsers.
                    if (property.Value == "Reload")
                    {
                        if (browserType == BelveNex.Plugins.Dissection.Shelob.BrowserType.Edge)
                        {
                            target = BrowserInteractionTarget.Refresh;
                        }
                        else
                        {
                            target = BrowserInteractionTarget.Refresh;// If the control type is "PushButton" and the web name is "Reload",it is a refresh.
                        }
                    }
                    else if (property.Value == "Refresh")
                    {
                        target = BrowserInteractionTarget.Refresh;
                    }

                    else if (property.Value == "Forward")
                    {
                        target = BrowserInteractionTarget.GoForward;
                    }
                    else if (property.Value == "Back")
                    {
                        target = BrowserInteractionTarget.GoBack;
                    }
                    else if (property.Value == "Close")
                    {
                        target = BrowserInteractionTarget.CloseTab;
                    }
                    else if (property.Value == "Address and search bar" || property.Value == "Search or enter address")//IE11 "Address and search bar"
                    {
                        target = BrowserInteractionTarget.Address;
                    }
                    else if (property.Value == "New Tab" || property.Value == "Open a new tab (Ctrl+T)")
                    {
                        target = BrowserInteractionTarget.NewTab;
                    }
                }
            }

            return target;
        }

        /// <summary>
        /// Reports whether a UI Automation node lies in page content. That holds when its
        /// "ParentPath" contains "50030" or its "Class" is "Chrome_RenderWidgetHostHWND". For any
        /// other engine the result is always false.
        /// </summary>
        private bool IsSelectionInDocument(AccessibilityEngine engine, INode? node)
        {
            bool isInDocument = false;
            if (engine == AccessibilityEngine.UIAutomation)
            {
                // One list of base path properties serves both lookups below.
                List<AccessibleProperty> props = ((UANode)node).BaseNPathProperties.ToList();
                var prop = props.FirstOrDefault(p => p.Name == "ParentPath");
                if (prop != null && prop.Value.Contains("50030"))
                {

                    isInDocument = true;
                }

                var prop1 = props.FirstOrDefault(p => p.Name == "Class");
                if (prop1 != null && prop1.Value == "Chrome_RenderWidgetHostHWND")
                {
                    isInDocument = true;
                }
            }
            else
            {
            }

            return isInDocument;
        }

        /// <summary>
        /// Resolves a click at mousePoint. It re-hit-tests without highlighting, classifies the
        /// node, and fills the event with the window, target, session name, tab info and tab title.
        /// For web content it also takes the adapter's selected element and its match index. For a
        /// non-table element it adds an enclosing table and that table's match index. Any failure
        /// replaces the event with null, the same signal Escape sends. The window is then torn down
        /// and the outline hidden. HookManager_MouseDown runs this on the dispatcher under
        /// m_SyncLock.
        /// </summary>
        private void SendTheSelection(Point mousePoint)
        {
            // With no listener the event is not built, but the teardown below still runs.
            if (SelectionEnded != null)
            {
                BelveNex.Plugins.Dissection.BrowserSelectionEndedEventArgs evnt = new BelveNex.Plugins.Dissection.BrowserSelectionEndedEventArgs();
                try
                {
                    INode? node = SynchronizeAt(mousePoint.X, mousePoint.Y, false);
                    if (CurrentWindow != null)
                    {
                        evnt.Window = CurrentWindow;
                        // CurrentWindow is only ever set for a handle in m_AvailableBrowsers, so
                        // these indexer lookups find an entry unless the map was reloaded
                        // meanwhile.
                        evnt.Target = Target = GetBrowserInteractionTarget(node, m_AvailableBrowsers[CurrentWindow.Handle].BrowserType);
                        evnt.SessionName = m_AvailableBrowsers[CurrentWindow.Handle].SessionName;
                        evnt.SessionTabInfo = m_AvailableBrowsers[CurrentWindow.Handle].SessionTabInfo;
                        evnt.SelectedTabTitle = SelectedTabHeader;
                        if (evnt.Target == BrowserInteractionTarget.WebView && m_CurrentAdapter != null)
                        {
                            // Ending the adapter's selection yields the element picked in the
                            // page.
                            evnt.Element = m_CurrentAdapter.EndSelection();
                            evnt.MatchIndex = GetMatchIndex(evnt.Element);

                            // The ancestor-table lookup is skipped when the element is itself a
                            // table, whatever the tag's casing.
                            if (!evnt.Element.Tag.ToLower().Equals("table"))
                            {
                                var attributes = new List<BelveNex.Plugins.Dissection.Shelob.HtmlAttribute>();
                                foreach (var commonAttributeName in BelveNex.Plugins.Dissection.Shelob.HtmlAttribute.SeleniumCommonAttributes)
                                {
                                    string attributeValue = evnt.Element.GetAttribute(commonAttributeName);
                                    if (!string.IsNullOrWhiteSpace(attributeValue))
                                    {
                                        attributes.Add(new BelveNex.Plugins.Dissection.Shelob.HtmlAttribute { Name = commonAttributeName, Value = attributeValue });
                                    }
                                }
                                // The element is found again through its own locator, and MathcNo
                                // is used as a 1-based position. MathcNo 2, for example, reads
                                // index 1.
                                var element = m_CurrentAdapter.FindElements(evnt.Element.Path, evnt.Element.Id, evnt.Element.Name, evnt.Element.Tag, attributes, "")[evnt.Element.MathcNo - 1];
                                BelveNex.Plugins.Dissection.Shelob.Cores.Selenium.HtmlElements.HtmlElement seElement = element as BelveNex.Plugins.Dissection.Shelob.Cores.Selenium.HtmlElements.HtmlElement;
                                try
                                {
                                    // If no enclosing table exists, the exception is swallowed and
                                    // ParentTableElement stays unset.
                                    var parentElement = seElement.SeleniumElement.FindElementByXPath("ancestor::table");
                                    var frame = parentElement.FramePath;

                                    // Wrapping the table with its frame path lets GetMatchIndex
                                    // locate it the same way as the clicked element.
                                    evnt.ParentTableElement = new BelveNex.Plugins.Dissection.Shelob.LocatedElement(new BelveNex.Plugins.Dissection.Shelob.Cores.Selenium.HtmlElements.HtmlElement(parentElement), frame);
                                    evnt.ParentTableMatchIndex = GetMatchIndex(evnt.ParentTableElement);
                                }
                                catch (Exception ex) { /* Do nothing */ }

                            }
                        }
                        else
                        {
                            // Any click outside web content clears the flag for the next run.
                            insideWebview = false;
                        }
                    }
                }
                catch
                {
                    // Any failure while building the args sends null to listeners, just as an
                    // Escape cancel does.
                    evnt = null;
                }

                SelectionEnded?.Invoke(this, evnt);
            }

            // The same teardown as in SynchronizeAt: remove the injected script unless UrlFile,
            // then dispose and forget the window.
            if (CurrentWindow != null)
            {
                if (m_CurrentAdapter != null
                    && m_CurrentAdapter.BrowserType != BelveNex.Plugins.Dissection.Shelob.BrowserType.UrlFile)
                {
                    (m_CurrentAdapter as BelveNex.Plugins.Dissection.Shelob.Adapters.Selenium.SeleniumAdapter)?.RemoveJs();
                }


                CurrentWindow.Dispose();
                CurrentWindow = null;
            }



            HR.IsVisible = false;

        }




        #endregion

        #region Events

        /// <summary>
        /// Raised by StartSelection before the hooks are attached.
        /// </summary>
        public event OnObjectSelectionStarted? SelectionStarted;
        /// <summary>
        /// Raised on every hit-test. This class's own handler runs first and sets IsSelectable.
        /// </summary>
        public event OnObjectSelectionChanged? SelectionChanged;
        /// <summary>
        /// Raised once per selection run, with filled args after a click or with null on Escape or
        /// failure.
        /// </summary>
        public event BelveNex.Plugins.Dissection.OnBrowserSelectionEnded? SelectionEnded;
        #endregion

        #region Event handlers
        /// <summary>
        /// Set by SynchronizeAt while hovering. The mouse down and up handlers read it to decide
        /// whether the click reaches the browser.
        /// </summary>
        private bool insideWebview=false;
        /// <summary>
        /// Triggered when the mouse is moved while selecting an object.
        /// </summary>
        private void HookManager_MouseMove(object sender, MouseEventArgs e)
        {
            int tk = Environment.TickCount;

            // Example: moves at 0 ms and 1100 ms are processed, while one at 400 ms is dropped.
            if ((DateTime.Now - LastSynchronizeAt).TotalMilliseconds < 1000) { return; }

            try
            {
                // The hit-test runs on a thread-pool task so the global mouse hook returns
                // quickly. As a result, SynchronizeAt may run off the UI thread; the lock keeps it
                // from overlapping a later call or the click resolution.
                Task.Factory.StartNew(() =>
                {
                    lock (m_SyncLock)
                    {
                        SynchronizeAt(e.X, e.Y, true);
                    }
                });
            }
            catch (Exception ex)
            {
                // Only a failure to schedule the task lands here; exceptions inside the task are
                // not caught by this block.
                HR.IsVisible = false;
            }

            // The clock restarts even when scheduling failed, so the next attempt waits another
            // second.
            LastSynchronizeAt = DateTime.Now;
        }

        /// <summary>
        /// Triggered when the mouse is pressed while selecting an object.
        /// The event is swallowed unless the pointer is over the web view.
        /// </summary>
        /// <param name="sender">Mouse hook</param>
        /// <param name="e">Mouse event arguments</param>
        private void HookManager_MouseDown(object sender, MouseEventArgs e)
        {
            // Move, down and key handlers are removed first, so no further hovers, clicks or
            // Escape are handled. MouseUp stays hooked to deal with the release of this click.
            HookManager.MouseMove -= HookManager_MouseMove;
            HookManager.MouseDown -= HookManager_MouseDown;
            HookManager.KeyUp -= HookManager_KeyUp;
            var mousePoint = new Point(e.X, e.Y);
            Task.Factory.StartNew(() =>
            {
                WinCursor.SetArrowCursor();
                // The cursor is reset, then resolution waits 500 ms before running on the WPF
                // dispatcher under the shared lock.
                Thread.Sleep(500);
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    lock (m_SyncLock)
                    {
                        SendTheSelection(mousePoint);
                    }
                }));
            });

            // Uses the flag from the latest hover. A press over web content passes to the page;
            // any other press is swallowed.
            e.Handled = !insideWebview;
        }

        /// <summary>
        /// Handles only the first release after the selection starts, then unhooks itself. It
        /// applies the same pass-or-swallow rule as the press.
        /// </summary>
        private void HookManager_MouseUp(object sender, MouseEventArgs e)
        {
            HookManager.MouseUp -= HookManager_MouseUp;
            e.Handled = !insideWebview;
        }
        /// <summary>
        /// Triggered when a keyboard key has been released.
        /// </summary>
        /// <param name="sender">Keyboard hook</param>
        /// <param name="e">Keyboard event arguments</param>
        private void HookManager_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape cancels the run. It unhooks all four handlers, raises SelectionEnded with
            // null, removes the injected script, ends the adapter's selection, disposes the window
            // and hides the outline.
            if (e.KeyData == BelveNex.Utilities.WinApi.GlobalHook.Keys.Escape)
            {
                HookManager.KeyUp -= HookManager_KeyUp;
                HookManager.MouseMove -= HookManager_MouseMove;
                HookManager.MouseDown -= HookManager_MouseDown;
                HookManager.MouseUp -= HookManager_MouseUp;

                SelectionEnded?.Invoke(this, null);
                if (CurrentWindow != null)
                {
                    if (m_CurrentAdapter != null
                        && m_CurrentAdapter.BrowserType != BelveNex.Plugins.Dissection.Shelob.BrowserType.UrlFile)
                    {
                        (m_CurrentAdapter as BelveNex.Plugins.Dissection.Shelob.Adapters.Selenium.SeleniumAdapter)?.RemoveJs();
                        m_CurrentAdapter.EndSelection();//Disable hover highlighting
                    }


                    CurrentWindow.Dispose();
                    CurrentWindow = null;
                }

                HR.IsVisible = false;



            }
            // Every key release is swallowed while the hook is attached, not just Escape.
            e.Handled = true;
        }




        /// <summary>
        /// Raised when the object selection changes and informs the object of interest (OOI) whether
        /// the selected object is valid (<c>args.IsSelectable = true</c>) or not. Valid objects are always
        /// highlighted green when hovered/selected.
        /// </summary>
        /// <param name="sender">Object that raised this event.</param>
        /// <param name="args">Event arguments (contains the selected object and its selectability flag).</param>
        private void ControlSelector_SelectionChanged(object sender, ObjectSelectionChangedEventArgs args)
        {
            // Any classification other than Undefined makes the node selectable. Example: page
            // content gives WebView and is selectable; a toolbar button named "Home" gives
            // Undefined and is outlined in red.
            BrowserInteractionTarget target = BrowserInteractionTarget.Undefined;
            // Without a known current window the target stays Undefined and the node is not
            // selectable.
            if (CurrentWindow != null && m_AvailableBrowsers.ContainsKey(CurrentWindow.Handle))
            {
                target = Target = GetBrowserInteractionTarget(args.Selected, m_AvailableBrowsers[CurrentWindow.Handle].BrowserType);


            }
            args.IsSelectable = (target != BrowserInteractionTarget.Undefined);
        }


        /// <summary>
        /// Starts a selection run. It clears the flag, sets the hand cursor, forgets any earlier
        /// window, rescans browsers, raises SelectionStarted, then attaches the four hooks. Each
        /// call adds the handlers again, and they are removed only by a click (plus its release) or
        /// by Escape.
        /// </summary>
        public void StartSelection()
        {
            insideWebview= false;
            WinCursor.SetHandCursor();

            // The earlier window is dropped without being disposed here. The first hover then
            // attaches to whatever window lies under the pointer.
            CurrentWindow = null;
            LoadAvailableBrowsers();

            SelectionStarted?.Invoke(this, new ObjectSelectionStartedEventArgs());
            HookManager.MouseDown += HookManager_MouseDown;
            HookManager.MouseMove += HookManager_MouseMove;
            HookManager.MouseUp += HookManager_MouseUp;
            HookManager.KeyUp += HookManager_KeyUp;
        }



        /// <summary>
        /// Registers a session under its SessionId. A null session or an empty id throws. A known
        /// id adds the session to that group unless the same instance is already in it; the check
        /// uses reference equality. A new id creates a group with the next marker. Example: the
        /// first two distinct ids get "A" and "B".
        /// </summary>
        public void AddSession(IWebSession session)
        {

            if (string.IsNullOrEmpty(session?.SessionId))
            {
                throw new ArgumentNullException(nameof(session.SessionId));
            }

            if (m_Sessions.TryGetValue(session.SessionId, out var item))
            {
                if (item.Sessions.Any(x=>x == session))
                {

                }
                else 
                { 
                    item.Sessions.Add(session);

                }

            }
            else
            {
                m_Sessions.Add(session.SessionId, new SessionObject(GetNextMarker(), session));
            }
        }

        /// <summary>
        /// Moves the group stored under sessionId to the key newSessionName and sets that name on
        /// every session in it. The group keeps its marker. An unknown sessionId changes nothing;
        /// empty arguments throw.
        /// </summary>
        public void RenameSessions(string sessionId, string newSessionName)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }
            if (string.IsNullOrEmpty(newSessionName))
            {
                throw new ArgumentNullException(nameof(newSessionName));
            }

            if (m_Sessions.TryGetValue(sessionId, out var item))
            {
                // The old key is removed before the group is added under the new key.
                m_Sessions.Remove(sessionId);

                foreach (var s in item.Sessions)
                {
                    if (s.SessionName != newSessionName)
                    {
                        s.SessionName = newSessionName;
                    }
                }

                m_Sessions.Add(newSessionName, item);

            }
        }

        /// <summary>
        /// Removes the given instance from its group, and drops the group once it is empty. The
        /// freed marker does not return to the pool.
        /// </summary>
        public void DeleteSession(IWebSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            if (m_Sessions.TryGetValue(session.SessionId, out var item))
            {
                item.Sessions.Remove(session);

                if (item.Sessions.Any() == false)
                {
                    m_Sessions.Remove(session.SessionId);
                }
            }
        }

        /// <summary>
        /// Gets next suggested session title for the recorder UI.
        /// </summary>
        /// <remarks>
        /// To speed things up, this method is guaranteed to return session title
        /// that has highest chance of being non-conflict (mostly it counts the next session).
        /// </remarks>
        /// <returns>Next suggested session title.</returns>
        public string? GetRecorderNextSessionName()
        {
            // We take the existing session titles to avoid handing out a "Web Session N"
            // name that is already in use; the counter is advanced until a free name is found.
            var sessionNames = m_Sessions.Values.Select(so => so.Sessions[0].SessionName).ToList();

            string? sessionName = null;
            do
            {
                // Example: with the counter at 2 and "Web Session 3" already taken, the loop skips
                // 3 and returns "Web Session 4", leaving the counter at 4.
                sessionName = string.Format("Web Session {0}", ++_sessionCounter);
            } while (sessionNames.Contains(sessionName));
            return sessionName;
        }

        /// <summary>
        /// Counts groups, one per key, not individual sessions.
        /// </summary>
        public int GetRecorderSessionCount()
        {
            return m_Sessions.Count;
        }

        /// <summary>
        /// Returns "?" for a blank or unknown id. That value is also what markers become once the
        /// pool is used up, so "?" alone does not identify a session.
        /// </summary>
        public string GetSessionMarker(string sessionId)
        {
            if (!string.IsNullOrWhiteSpace(sessionId))
            {
                if (m_Sessions.ContainsKey(sessionId))
                {
                    return m_Sessions[sessionId].Marker;
                }
            }
            return "?";
        }

        /// <summary>
        /// Rescans the WebDriver files and processes on every call, then reports whether any
        /// browser window matched.
        /// </summary>
        public bool IsAnyBelvenexSessionAvailable()
        {
            LoadAvailableBrowsers();

            return (m_AvailableBrowsers.Count > 0);
        }

        /// <summary>
        /// Rescans, then returns an entry whose SessionName matches exactly, or null when none
        /// does.
        /// </summary>
        public BrowserInfoConstruct? GetBrowserInfo(string sessionName)
        {
            LoadAvailableBrowsers();
            return m_AvailableBrowsers.Values.FirstOrDefault(bic => bic.SessionName == sessionName);
        }

        /// <summary>
        /// Looks up the group by its key, which is the session id or, after RenameSessions, the new
        /// name. From the group's first OpenSessionViewModel it builds input tags and returns the
        /// first pair whose binder is an OpenBinder. Otherwise it returns (null, null), which is
        /// also the default when no pair matches.
        /// </summary>
        public (BelveNex.Plugins.AmlParam?, BelveNex.Plugins.IDataBinder?) GetOpenSessionInfo(string sessionname)
        {
            if (m_Sessions.ContainsKey(sessionname))
            {

                var openSessionVM = m_Sessions[sessionname].Sessions.FirstOrDefault(ws => ws is OpenSessionViewModel);
                if (openSessionVM != null)
                {
                    var inputs = (openSessionVM as OpenSessionViewModel).BuildInputTags(true);
                    return inputs.FirstOrDefault((entry) => entry.Item2 is BelveNex.Plugins.Dissection.Binders.BrowserSelenium.OpenBinder);
                }
            }

            return (null, null);
        }

        #endregion

    }
}
