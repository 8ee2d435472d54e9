// Stand-in for the BelveNex UI utilities' enum markup: names the string table that holds an enum
// member's label ("EnumLabel" and the member name).
using System;

namespace BelveNex.Utilities.UI.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumMarkupAttribute : Attribute
    {
        public Type ResourceClass { get; set; }
    }
}
