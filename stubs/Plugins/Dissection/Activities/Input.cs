// Stand-in for the Dissection plugin's mouse and keyboard activities: each names its AML element and its binder.
// The keystrokes activity also names its special keys: a special key is sent as its marker, the key's
// name in braces (e.g. {BACKSPACE}), and its menu lists single keys and categories of keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Plugins.Dissection.Activities.Input
{
    using BelveNex.Plugins.Dissection.Binders.Input;
    using BelveNex.Plugins.Dissection.Bindings;

    [Activity("AMMOUSECLICK", BinderType = typeof(ClickMouseBinder))]
    public class ClickMouseActivity : ActivityInfo
    {
    }

    [Activity("AMMOUSEMOVE", BinderType = typeof(MoveMouseBinder))]
    public class MoveMouseActivity : ActivityInfo
    {
    }

    [Activity("AMSENDKEYS", BinderType = typeof(SendKeystrokesBinder))]
    public class SendKeystrokesActivity : ActivityInfo
    {
        /// <summary>
        /// The special key with the given name (any case); Unknown for any other name.
        /// </summary>
        public static SpecialKey GetSpecialKey(string name)
        {
            var match = Enum.GetNames(typeof(SpecialKey))
                .FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            var key = match == null ? SpecialKey.Unknown : (SpecialKey)Enum.Parse(typeof(SpecialKey), match);
            return key == SpecialKey.None ? SpecialKey.Unknown : key;
        }

        /// <summary>
        /// The markup that sends the key: its name in braces; empty for None and Unknown.
        /// </summary>
        public static string GetDefaultMarker(SpecialKey key)
        {
            if (key == SpecialKey.None || key == SpecialKey.Unknown)
                return string.Empty;
            return "{" + key.ToString().ToUpperInvariant() + "}";
        }

        /// <summary>
        /// The special-key menu: single keys (SpecialKeyDescriptor) and categories (SpecialKeyCategory).
        /// </summary>
        public static IEnumerable<object> GetSpecialKeyMenu()
        {
            var menu = new List<object>();
            foreach (var key in new[] { SpecialKey.Enter, SpecialKey.Tab, SpecialKey.Escape, SpecialKey.Backspace, SpecialKey.Delete,
                SpecialKey.Insert, SpecialKey.Home, SpecialKey.End, SpecialKey.PageUp, SpecialKey.PageDown, SpecialKey.PrintScreen })
                menu.Add(Describe(key));

            var arrows = new SpecialKeyCategory { Label = "Arrow keys" };
            arrows.Keys.AddRange(new[] { SpecialKey.Up, SpecialKey.Down, SpecialKey.Left, SpecialKey.Right }.Select(Describe));
            menu.Add(arrows);

            var functionKeys = new SpecialKeyCategory { Label = "Function keys" };
            functionKeys.Keys.AddRange(Enumerable.Range(0, 12).Select(i => Describe(SpecialKey.F1 + i)));
            menu.Add(functionKeys);

            menu.Add(new SpecialKeyDescriptor { Key = SpecialKey.CtrlAltDelete, Label = "Ctrl+Alt+Delete" });
            return menu;
        }

        private static SpecialKeyDescriptor Describe(SpecialKey key)
        {
            return new SpecialKeyDescriptor { Key = key, Label = key.ToString() };
        }
    }

    [Activity("AMHOLDKEY", BinderType = typeof(HoldKeyBinder))]
    public class HoldKeyActivity : ActivityInfo
    {
    }

    [Activity("AMRELEASEKEY", BinderType = typeof(ReleaseKeyBinder))]
    public class ReleaseKeyActivity : ActivityInfo
    {
    }
}
