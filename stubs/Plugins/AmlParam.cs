// Stand-in for the BelveNex plugin framework's AML parameter: one AML element (its name and its
// ordered attributes), read from and written back to markup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BelveNex.Plugins
{
    public class AmlParam : ICloneable
    {
        private readonly List<KeyValuePair<string, string>> m_Attributes = new List<KeyValuePair<string, string>>();

        public AmlParam(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The element name, which names the activity of the step.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The activity the parameter belongs to, once it is known.
        /// </summary>
        public ActivityInfo Activity { get; set; }

        public bool Has(string key) => m_Attributes.Any(a => a.Key == key);

        public void Set(string key, string value)
        {
            if (value == null)
            {
                Unset(key);
                return;
            }
            var index = m_Attributes.FindIndex(a => a.Key == key);
            var attribute = new KeyValuePair<string, string>(key, value);
            if (index < 0)
                m_Attributes.Add(attribute);
            else
                m_Attributes[index] = attribute;
        }

        public void Set(string key, bool value) => Set(key, AmlUtilities.StringFromBoolean(value));

        public void Unset(string key) => m_Attributes.RemoveAll(a => a.Key == key);

        public string GetString(string key) => GetString(key, null);

        public string GetString(string key, string defaultValue)
        {
            var index = m_Attributes.FindIndex(a => a.Key == key);
            return index < 0 ? defaultValue : m_Attributes[index].Value;
        }

        public bool GetBoolean(string key) => AmlUtilities.BooleanFromString(GetString(key));

        /// <summary>
        /// Names the element after its activity, as the activity's markup requires.
        /// </summary>
        public void ApplyActivityConstraints()
        {
            if (Activity != null)
                Name = Activity.Tag;
        }

        /// <summary>
        /// The element as XML text.
        /// </summary>
        public string Markup
        {
            get
            {
                var element = new XElement(Name);
                foreach (var attribute in m_Attributes)
                    element.SetAttributeValue(attribute.Key, attribute.Value);
                return element.ToString(SaveOptions.DisableFormatting);
            }
        }

        public object Clone()
        {
            var clone = new AmlParam(Name) { Activity = Activity };
            clone.m_Attributes.AddRange(m_Attributes);
            return clone;
        }
    }
}
