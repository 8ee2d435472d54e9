// Stand-in for the BelveNex global mouse and keyboard hooks. No desktop input reaches this
// process here, so the events are never raised.
using System;

namespace BelveNex.Utilities.WinApi.GlobalHook
{
    public enum Keys
    {
        None = 0,
        Escape = 27,
    }

    public class MouseEventArgs : EventArgs
    {
        public MouseEventArgs(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }
        public int Y { get; }
        public bool Handled { get; set; }
    }

    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(Keys keyData)
        {
            KeyData = keyData;
        }

        public Keys KeyData { get; }
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

#pragma warning disable CS0067 // raised by the desktop's input hooks, which do not run here
    public static class HookManager
    {
        public static event MouseEventHandler MouseDown;
        public static event MouseEventHandler MouseMove;
        public static event MouseEventHandler MouseUp;
        public static event KeyEventHandler KeyUp;
    }
#pragma warning restore CS0067
}
