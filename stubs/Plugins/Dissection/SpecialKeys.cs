// Stand-in for the Dissection plugin's special keys: the keys a keystrokes step can send by name,
// the Windows system keys and modifier keys offered by the special-key editor, and the menu entries
// (single keys and categories of keys) that the editor lists.
using System.Collections.Generic;

namespace BelveNex.Plugins.Dissection
{
    public enum SpecialKey
    {
        None,
        Unknown,
        Enter,
        Tab,
        Escape,
        Backspace,
        Delete,
        Insert,
        Home,
        End,
        PageUp,
        PageDown,
        PrintScreen,
        Up,
        Down,
        Left,
        Right,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        CtrlAltDelete,
    }

    /// <summary>
    /// The Windows system keys; each is the special key of the same name.
    /// </summary>
    public enum WindowsSystemKeys
    {
        Backspace,
        Delete,
        Insert,
        Home,
        End,
        PageUp,
        PageDown,
        Escape,
        Tab,
        Enter,
        PrintScreen,
    }

    public enum BaseControlKeys
    {
        Ctrl,
        Alt,
        Shift,
    }
}

namespace BelveNex.Plugins.Dissection.Bindings
{
    /// <summary>
    /// One special key in the special-key menu.
    /// </summary>
    public class SpecialKeyDescriptor
    {
        public SpecialKey Key { get; set; }

        public string Label { get; set; }
    }

    /// <summary>
    /// A named group of special keys in the special-key menu.
    /// </summary>
    public class SpecialKeyCategory
    {
        public string Label { get; set; }

        public List<SpecialKeyDescriptor> Keys { get; } = new List<SpecialKeyDescriptor>();
    }
}
