// Stand-in for the Dissection plugin's shared binder of activities on a control: how the target
// window is filtered (title, class, handle) and the control's identifying properties. The
// properties are saved to and loaded from the step's AML; the control's properties are kept in the
// OBJECTPROPERTIES attribute as one text.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BelveNex.Plugins.Dissection.Binders
{
    /// <summary>
    /// One identifying property of a control, as a binder stores it.
    /// </summary>
    public class ObjectPropertyBinding
    {
        public ObjectPropertyBinding(string name, string value, bool isEnabled)
        {
            Name = name;
            Value = value;
            IsEnabled = isEnabled;
        }

        public string Name { get; }
        public string Value { get; }
        public bool IsEnabled { get; }
    }

    public class DissectionBinder : GenericBinder
    {
        private const string ObjectPropertiesKey = "OBJECTPROPERTIES";
        private const char Separator = ';';
        private const char NameValueSeparator = '=';
        private const char Escape = '\\';

        public string WindowTitle { get; set; }
        public bool IsFilteredByWindowTitle { get; set; }
        public string WindowClass { get; set; }
        public bool IsFilteredByWindowClass { get; set; }
        public string WindowHandle { get; set; }
        public bool IsFilteredByWindowHandle { get; set; }

        public List<ObjectPropertyBinding> ObjectProperties { get; } = new List<ObjectPropertyBinding>();

        public override void Load(AmlParam param, IGuiContext context)
        {
            base.Load(param, context);
            ObjectProperties.Clear();
            if (param.Has(ObjectPropertiesKey))
                ObjectProperties.AddRange(ConvertStringToPropertyBindings(param.GetString(ObjectPropertiesKey)));
        }

        public override void Save(AmlParam param, IGuiContext context)
        {
            base.Save(param, context);
            param.Set(ObjectPropertiesKey, ConvertPropertyBindingsToString(ObjectProperties));
        }

        /// <summary>
        /// Reads the OBJECTPROPERTIES text: entries separated by ";", each "+name=value" (enabled)
        /// or "-name=value" (disabled), with "\" escaping "\", ";" and "=".
        /// </summary>
        public static IEnumerable<ObjectPropertyBinding> ConvertStringToPropertyBindings(string text)
        {
            var bindings = new List<ObjectPropertyBinding>();
            if (string.IsNullOrEmpty(text))
                return bindings;

            var fields = new List<string>();
            var field = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == Escape && i + 1 < text.Length)
                {
                    field.Append(text[++i]);
                }
                else if (c == NameValueSeparator && fields.Count == 0)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (c == Separator)
                {
                    bindings.Add(ToBinding(fields, field.ToString()));
                    fields.Clear();
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            bindings.Add(ToBinding(fields, field.ToString()));
            return bindings;
        }

        private static ObjectPropertyBinding ToBinding(List<string> fields, string last)
        {
            var nameField = fields.Count > 0 ? fields[0] : last;
            var value = fields.Count > 0 ? last : string.Empty;
            var isEnabled = !nameField.StartsWith("-");
            var name = nameField.Length > 0 && (nameField[0] == '+' || nameField[0] == '-') ? nameField.Substring(1) : nameField;
            return new ObjectPropertyBinding(name, value, isEnabled);
        }

        private static string ConvertPropertyBindingsToString(IEnumerable<ObjectPropertyBinding> bindings)
        {
            return string.Join(Separator.ToString(), bindings.Select(b =>
                (b.IsEnabled ? "+" : "-") + EscapeField(b.Name) + NameValueSeparator + EscapeField(b.Value)));
        }

        private static string EscapeField(string text)
        {
            var escaped = new StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                if (c == Escape || c == Separator || c == NameValueSeparator)
                    escaped.Append(Escape);
                escaped.Append(c);
            }
            return escaped.ToString();
        }
    }
}
