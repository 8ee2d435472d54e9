// Stand-in for the BelveNex plugin framework's parameter factory and AML value helpers.
using System;
using System.IO;
using System.Xml;

namespace BelveNex.Plugins
{
    public static class AmPluginComponent
    {
        /// <summary>
        /// A new, empty parameter for the activity.
        /// </summary>
        public static AmlParam CreateParam(this ActivityInfo info)
        {
            return new AmlParam(info.Tag) { Activity = info };
        }

        /// <summary>
        /// The parameter of the first element in the AML text.
        /// </summary>
        public static AmlParam CreateParam(this string aml)
        {
            var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment, IgnoreComments = true };
            using (var reader = XmlReader.Create(new StringReader(aml), settings))
            {
                reader.MoveToContent();
                if (reader.NodeType != XmlNodeType.Element)
                    throw new FormatException("The AML holds no element.");

                var param = new AmlParam(reader.Name);
                while (reader.MoveToNextAttribute())
                    param.Set(reader.Name, reader.Value);
                return param;
            }
        }
    }

    public static class AmlUtilities
    {
        public static string StringFromBoolean(bool value) => value ? "True" : "False";

        public static bool BooleanFromString(string value) => bool.TryParse(value, out var result) && result;
    }
}
