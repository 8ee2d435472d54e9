// Stand-in for the BelveNex Win32 helpers: screen points, window rectangles, the window under a
// point and the mouse cursor. No Windows desktop runs here, so no window is found and the cursor
// stays as it is.
using System;

namespace BelveNex.Utilities.WinApi
{
    public struct POINT
    {
        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }
        public int Y { get; }
    }

    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }

    public static class Windows
    {
        public static IntPtr GetTopLevelWindowFromPointW(POINT point) => IntPtr.Zero;

        public static bool GetWindowRect(IntPtr hwnd, ref RECT rect) => false;
    }

    public class WindowCursor
    {
        public void SetHandCursor()
        {
        }

        public void SetArrowCursor()
        {
        }

        public void SetCrosshairCursor()
        {
        }
    }
}
