// Stand-in for the BelveNex plugin framework's activity model: an activity, the attribute naming
// its AML element and binder, and the plugin category that lists activities.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Plugins
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ActivityAttribute : Attribute
    {
        public ActivityAttribute(string tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// The AML element name of the activity's steps.
        /// </summary>
        public string Tag { get; }

        /// <summary>
        /// The binder that loads and saves the activity's properties.
        /// </summary>
        public Type BinderType { get; set; }
    }

    public abstract class ActivityInfo
    {
        public string Tag => ((ActivityAttribute)GetType().GetCustomAttributes(typeof(ActivityAttribute), false).Single()).Tag;

        public virtual string GetStepDescription(AmlParam param)
        {
            return param.Name;
        }
    }

    /// <summary>
    /// One plugin's category of activities.
    /// </summary>
    public class ActionInfo
    {
        private readonly List<ActivityInfo> m_Activities = new List<ActivityInfo>();

        public ActionInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Add(ActivityInfo activity) => m_Activities.Add(activity);

        public IEnumerable<ActivityInfo> GetOrderedActivities() => m_Activities.OrderBy(a => a.GetType().Name, StringComparer.Ordinal);
    }
}
