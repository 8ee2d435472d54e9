// Stand-in for the BelveNex plugin framework's data binders: a binder loads an activity's
// properties from its AML parameter and saves them back. GenericBinder does this for every public
// property by name (upper-cased), which is how the binders of this stand-in are written.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace BelveNex.Plugins
{
    public interface IGuiContext
    {
        ActivityInfo Info { get; set; }
    }

    public interface IDataBinder
    {
        void Load(AmlParam param, IGuiContext context);
        void Save(AmlParam param, IGuiContext context);
    }

    public class GenericBinder : IDataBinder
    {
        private PropertyInfo[] BoundProperties => GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType))
            .ToArray();

        public virtual void Load(AmlParam param, IGuiContext context)
        {
            foreach (var property in BoundProperties)
            {
                var key = property.Name.ToUpperInvariant();
                if (param.Has(key))
                    property.SetValue(this, FromString(param.GetString(key), property.PropertyType));
            }
        }

        public virtual void Save(AmlParam param, IGuiContext context)
        {
            foreach (var property in BoundProperties)
                param.Set(property.Name.ToUpperInvariant(), ToString(property.GetValue(this)));
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(string) || type == typeof(bool) || type == typeof(int) || type.IsEnum;
        }

        private static string ToString(object value)
        {
            if (value is bool flag)
                return AmlUtilities.StringFromBoolean(flag);
            // Null stays null, so Set removes the attribute (Convert.ToString would give "").
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromString(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
                return text;
            if (type == typeof(bool))
                return AmlUtilities.BooleanFromString(text);
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
