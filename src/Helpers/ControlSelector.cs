/*
 * Lets the user pick an on-screen UI element with the mouse, using global mouse and keyboard
 * hooks. StartSelection subscribes the hook handlers. While the pointer moves, SynchronizeAt
 * resolves the element under it through CurrentWindow, asks SelectionChanged listeners whether it
 * is selectable, and draws a coloured highlight around it. A mouse press unhooks movement, waits
 * briefly on a worker thread, then resolves the final element on the application dispatcher and
 * raises SelectionEnded; Escape cancels instead. CurrentWindow is shared state: it is reused while
 * the pointer stays over the same window handle and disposed when the handle changes or selection
 * ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Drawing;

using BelveNex.Utilities.WinApi.GlobalHook;
using BelveNex.Utilities.WinApi;

using BelveNex.Accessibility;
using BelveNex.Accessibility.UI;
using BelveNex.Accessibility.UI.Bindings;
using BelveNex.Recorder.Core.Helpers.UI;

using CommonServiceLocator;

namespace BelveNex.Recorder.Core.Helpers
{
    class ControlSelector : IControlSelector
    {
        /// <summary>
        /// Highlight colour used while listeners leave IsSelectable false; the green one below is
        /// used once a listener marks the element selectable.
        /// </summary>
        private static readonly System.Drawing.Color NonSelectableObjectColor = System.Drawing.Color.Red;
        private static readonly System.Drawing.Color SelectableObjectColor = System.Drawing.Color.LightGreen;


        #region Constructor
        
        public ControlSelector()
            : base()
        {
            Engine.Initialize();
            HR = new HighlightRectangle();
            WinCursor = new WindowCursor();
            // Subscribed in the constructor, so this handler is first in the invocation list. It
            // marks every element selectable, and listeners subscribed later run after it and can
            // set IsSelectable back to false.
            SelectionChanged += new OnObjectSelectionChanged(ControlSelector_SelectionChanged);
            // Only MSAA is requested when SynchronizeAt creates window objects.
            SupportedEngines = (AccessibilityEngine)( AccessibilityEngine.MSAA );
                          
            // Seeding the timestamp makes HookManager_MouseMove ignore movement during the first
            // second after construction.
            LastSynchronizeAt = DateTime.Now;
        }

        #endregion

        #region Private Properties
        
        private AccessibilityEngine SupportedEngines { get; set; }

        private HighlightRectangle HR { get; set; }

        private IWindow CurrentWindow { get; set; }
        
        private DateTime LastSynchronizeAt { get; set; }

        private WindowCursor WinCursor { get; set; }
        
        #endregion

        #region Public Functions


        public void StartSelection()
        {
            WinCursor.SetHandCursor();

            // Cleared so the first SynchronizeAt of this session builds a new window object
            // instead of comparing against an earlier one.
            CurrentWindow = null;

            if (SelectionStarted != null) SelectionStarted(this, new ObjectSelectionStartedEventArgs());

            // MouseDown, MouseUp and Escape remove these handlers again; removing with a new
            // delegate matches because delegate equality compares target and method.
            HookManager.MouseDown += new MouseEventHandler(HookManager_MouseDown);
            HookManager.MouseMove += new MouseEventHandler(HookManager_MouseMove);
            HookManager.MouseUp += new MouseEventHandler(HookManager_MouseUp);
            HookManager.KeyUp += new KeyEventHandler(HookManager_KeyUp);
        }
        
        #endregion

        #region Events Subscribed

        private INode SynchronizeAt(int x, int y, bool enableHighlighting)
        {
            // The window object is rebuilt only when the handle under the point differs from the
            // cached one, so moving within one window reuses it. A zero handle leaves
            // CurrentWindow null, and the method returns null.
            IntPtr hwnd = Engine.WindowHandleAtPoint(x, y);
            if (CurrentWindow == null || CurrentWindow.Handle != hwnd)
            {
                if (CurrentWindow != null)
                {
                    CurrentWindow.Dispose();
                    CurrentWindow = null;
                }
                if (hwnd != IntPtr.Zero)
                {
                    CurrentWindow = Engine.FromWindowHandle(SupportedEngines, hwnd);
                }
            }

            if (CurrentWindow != null)
            {
                INode uie = CurrentWindow.GetAtScreenCoords(x,y);


                // Notify the listeners of the selection change, giving a chance to check for selectable items
                ObjectSelectionChangedEventArgs args = new ObjectSelectionChangedEventArgs(uie);
                // Default is selected and not selectable. (i.e. selectable must be explicitly told that it is selectable
                args.Selected = uie;
                args.IsSelectable = false;
                // Listeners may replace args.Selected with another node as well as set
                // IsSelectable; the highlight and return value below use their values, not the
                // original node.
                if (SelectionChanged != null) SelectionChanged(this, args);


                INode t = args.Selected;

                // Check to see if we have been told to highlight regions
                if (enableHighlighting)
                {
                    BoundingRect br = null;
                    // The highlight is hidden when the chosen node is null or has no bounding
                    // rectangle.
                    System.Drawing.Color color = NonSelectableObjectColor;

                    if (t != null)
                    {
                        // set the background color of the highlight rectangle
                        // based on whether the object is selectable or not
                        if (args.IsSelectable)
                        {
                            color = SelectableObjectColor;
                        }
                        // All retrieved objects must have a bounding rect right?
                        br = t.BoundingRectangle;
                    }

                    // Update the values of the highlight rectangle and show it
                    if (br != null)
                    {
                        HR.SetColor(color);
                        HR.Location = new RECT(br.Left, br.Top, br.Right, br.Bottom);
                        HR.IsVisible = true;
                    }
                    else
                    {
                        HR.IsVisible = false;
                    }
                }

                // If the client(s) can't select it, ignore it for return value purposes
                return args.IsSelectable ? t : null;
            }
            return null;
        }

        void HookManager_MouseMove(object sender, MouseEventArgs e)
        {
            // Throttles highlighting to at most one update per second. With the last update at
            // 12.0 s, a move at 12.4 s is skipped and the first move at or after 13.0 s is
            // processed.
            if ((DateTime.Now - LastSynchronizeAt).TotalMilliseconds < 1000)
                return;

            // Any failure while resolving hides the highlight. The timestamp is still updated, so
            // a failing window is retried only after another second.
            try
            {
                SynchronizeAt(e.X, e.Y, true);
            }
            catch { HR.IsVisible = false; }

            LastSynchronizeAt = DateTime.Now;
        }
        void HookManager_MouseDown(object sender, MouseEventArgs e)
        {
            // Movement, further presses and Escape are unhooked before the async work starts, so
            // the pick can't be cancelled or repeated. MouseUp stays hooked so the matching
            // release is marked handled, and it then unhooks itself.
            HookManager.MouseMove -= new MouseEventHandler(HookManager_MouseMove);
            HookManager.MouseDown -= new MouseEventHandler(HookManager_MouseDown);

            HookManager.KeyUp -= new KeyEventHandler(HookManager_KeyUp);

            System.Drawing.Point mousePoint = new System.Drawing.Point(e.X, e.Y);
            // The worker restores the cursor and waits 500 ms, then runs SendTheSelection
            // synchronously on the application dispatcher.
            Task.Factory.StartNew(new Action(() =>
            {
                WinCursor.SetArrowCursor();

                // Give time for menus to display!
                Thread.Sleep(500);

                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    SendTheSelection(mousePoint);
                }));
            }));

            e.Handled = true;
        }

        void HookManager_MouseUp(object sender, MouseEventArgs e)
        {
            HookManager.MouseUp -= new MouseEventHandler(HookManager_MouseUp);
            e.Handled = true;
        }

        void HookManager_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                HookManager.KeyUp -= new KeyEventHandler(HookManager_KeyUp);

                HookManager.MouseDown -= new MouseEventHandler(HookManager_MouseDown);
                HookManager.MouseUp -= new MouseEventHandler(HookManager_MouseUp);
                HookManager.MouseMove -= new MouseEventHandler(HookManager_MouseMove);

                WinCursor.SetArrowCursor();
                
                // Cancel is signalled by raising SelectionEnded with null arguments instead of an
                // ObjectSelectionEndedEventArgs.
                SelectionEnded(this, null);

                if (CurrentWindow != null)
                {
                    CurrentWindow.Dispose();
                    CurrentWindow = null;
                }

                HR.IsVisible = false;
            }
            // Every key release is marked handled while selection is active, not only Escape.
            e.Handled = true;
        }

        #endregion

        #region Events Raised

        public event OnObjectSelectionStarted SelectionStarted;
        public event OnObjectSelectionChanged SelectionChanged;
        public event OnObjectSelectionEnded SelectionEnded;
        #endregion

        #region Private Functions

        private void SendTheSelection(System.Drawing.Point mousePoint)
        {
            // Resolution and loading run only when a SelectionEnded listener exists; the cleanup
            // after this block runs either way.
            if (SelectionEnded != null)
            {
                INode selectedElement = null;

                LiveNodeBinding ctx = null;
                
                // Any exception keeps whatever was assigned so far, and SelectionEnded is still
                // raised, possibly with null Selected and ShowableContext.
                try 
                {
                    // Highlighting is off here. The returned node is null unless a
                    // SelectionChanged listener left it selectable.
                    selectedElement = SynchronizeAt(mousePoint.X, mousePoint.Y, false);

                    if(CurrentWindow != null)
                    {
                        // The context is built from the raw node at the point, not from a node
                        // that listeners may have substituted in SynchronizeAt.
                        var uie = CurrentWindow.GetAtScreenCoords(mousePoint.X, mousePoint.Y);
                        if (uie != null && uie is IShowable)
                        {
                            var lbldc = new SelectableContainerLoader(ServiceLocator.Current.GetInstance<IDialogService>());
                            lbldc.LoadChildren(uie);

                            // Polls HasLoaded every 20 ms and continues only once it becomes true.
                            while (!lbldc.HasLoaded)
                            {
                                Thread.Sleep(20);
                            }
                            ctx = lbldc.Content;
                        }
                    }
                    
                                  
                }
                catch { } // Can't do anything anyway really..

                

                // Provide the final selection data
                SelectionEnded(this, new ObjectSelectionEndedEventArgs()
                {
                    Selected = selectedElement,
                    ShowableContext = ctx
                });
            }

            // The window object and the highlight are released after every final selection.
            if (CurrentWindow != null)
            {
                CurrentWindow.Dispose();
                CurrentWindow = null;
            }

            HR.IsVisible = false;
        }

	    void ControlSelector_SelectionChanged(object sender, ObjectSelectionChangedEventArgs args)
	    {
            args.IsSelectable = true;
        }

        #endregion
    }
}
