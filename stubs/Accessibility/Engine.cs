// Stand-in for the BelveNex accessibility engine: it finds windows by handle or screen point. No
// accessibility engine runs here, so it finds no window.
using System;

namespace BelveNex.Accessibility
{
    [Flags]
    public enum AccessibilityEngine
    {
        MSAA = 1,
        UIAutomation = 2,
        Ia2 = 4,
    }

    public static class Engine
    {
        public static void Initialize()
        {
        }

        public static IntPtr WindowHandleAtPoint(int x, int y) => IntPtr.Zero;

        public static IWindow FromWindowHandle(AccessibilityEngine engines, IntPtr hwnd) => null;
    }
}
