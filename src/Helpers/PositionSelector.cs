/*
 * Lets the user pick a screen position with a crosshair cursor, using global mouse and keyboard
 * hooks. StartSelection subscribes the handlers. The first press unhooks them, restores the cursor
 * and, through the application dispatcher, raises PositionSelectionEnded. The event carries the
 * screen point, the point's offset from the top-level window under it, and that window. Escape
 * cancels by raising the event with null arguments. No highlight or per-move tracking is done.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Drawing;

using BelveNex.Utilities.WinApi.GlobalHook;
using BelveNex.Utilities.WinApi;

using BelveNex.Accessibility;
using BelveNex.Accessibility.UI;

using BelveNex.Recorder.Core.Helpers;

namespace BelveNex.Recorder.Core.Helpers
{
    class PositionSelector : IPositionSelector
    {
        #region Constructor
        
        public PositionSelector()
            : base()
        {
            Engine.Initialize();
            WinCursor = new WindowCursor();
            // This engine mask is passed unchanged to Engine.FromWindowHandle when the clicked
            // window is resolved.
            SupportedEngines = (AccessibilityEngine)255;
        }

        #endregion

        #region Private Properties
        
        private AccessibilityEngine SupportedEngines { get; set; }

        private WindowCursor WinCursor { get; set; }

        #endregion

        #region Public Functions


        public void StartSelection()
        {
            WinCursor.SetCrosshairCursor();

            HookManager.MouseDown += new MouseEventHandler(HookManager_MouseDown);
            HookManager.MouseUp += new MouseEventHandler(HookManager_MouseUp);
            HookManager.KeyUp += new KeyEventHandler(HookManager_KeyUp);
        }

        #endregion

        #region Events Subscribed

        void HookManager_MouseDown(object sender, MouseEventArgs e)
        {
            // Presses and Escape are unhooked at once, so only one position is taken. MouseUp
            // stays hooked to mark the matching release handled, then unhooks itself.
            HookManager.MouseDown -= new MouseEventHandler(HookManager_MouseDown);

            HookManager.KeyUp -= new KeyEventHandler(HookManager_KeyUp);

            System.Drawing.Point mousePoint = new System.Drawing.Point(e.X, e.Y);
            // No delay is added: the worker only restores the cursor and runs SendTheSelection on
            // the application dispatcher.
            Task.Factory.StartNew(new Action(() =>
            {
                WinCursor.SetArrowCursor();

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

                WinCursor.SetArrowCursor();

                // Cancel passes null arguments, so listeners have to check for null before reading
                // a position.
                PositionSelectionEnded(this, null);
            }
            e.Handled = true;
        }

        #endregion

        #region Events Raised

        public event OnPositionSelectionEnded PositionSelectionEnded;

        #endregion

        #region Private Functions

        private void SendTheSelection(System.Drawing.Point mousePoint)
        {
            // Nothing is computed when no listener is subscribed.
            if (PositionSelectionEnded != null)
            {
                int relativeToTopLeftX = 0;
                int relativeToTopLeftY = 0;
                IWindow win = null;

                // Offsets default to zero and the window to null. Each step below only improves on
                // those, and any exception keeps whatever was reached.
                try
                {
                    POINT realPoint = new POINT(mousePoint.X, mousePoint.Y);

                    // Get the top level window handle
                    IntPtr hwnd = Utilities.WinApi.Windows.GetTopLevelWindowFromPointW(realPoint);
                    if (hwnd != IntPtr.Zero)
                    {
                        // Get a reference to the Window object
                        win = Engine.FromWindowHandle(SupportedEngines, hwnd);
                        if (win != null)
                        {
                            // A window of class Progman or Shell_TrayWnd is reported as no window,
                            // with zero offsets.
                            if (!(win.Class == "Progman" || win.Class == "Shell_TrayWnd"))
                            {
                                // Attempt to get the bounding rectangle's upper left hand corner
                                RECT rc = new RECT();
                                if (Utilities.WinApi.Windows.GetWindowRect(hwnd, ref rc))
                                {
                                    // Offsets are relative to the window's top-left corner. A
                                    // click at (500, 300) on a window whose rectangle starts at
                                    // (100, 50) gives WindowX 400 and WindowY 250. If
                                    // GetWindowRect fails, the offsets stay zero but the window is
                                    // still reported.
                                    relativeToTopLeftX = realPoint.X - rc.left;
                                    relativeToTopLeftY = realPoint.Y - rc.top;
                                }
                            }
                            else
                            {
                                    win = null;
                            }
                        }
                    }
                }
                catch (Exception) { }

                // The window object is handed to the listeners; this class keeps no reference to
                // it.
                PositionSelectionEnded(this, new PositionSelectionEndedEventArgs()
                {
                    MouseX = mousePoint.X,
                    MouseY = mousePoint.Y,
                    WindowX = relativeToTopLeftX,
                    WindowY = relativeToTopLeftY,
                    Window = win
                });
            }
        }


        #endregion
    }
}
