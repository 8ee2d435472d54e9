// Stand-in for the BelveNex plugin host: it registers every activity of the plugins (the activity
// classes in this assembly), grouped by category, and finds the activity of an AML parameter.
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Plugins
{
    public interface IPluginCoordinator
    {
        ActivityInfo GetActivityInfo(AmlParam param);
    }

    public class PluginCoordinator : IPluginCoordinator
    {
        public PluginCoordinator()
        {
            InitializeActionModels();
        }

        /// <summary>
        /// The plugin categories by name.
        /// </summary>
        protected Dictionary<string, ActionInfo> ActionTypeMap { get; } = new Dictionary<string, ActionInfo>();

        protected virtual void InitializeActionModels()
        {
            global::System.Type[] types;
            try
            {
                types = typeof(PluginCoordinator).Assembly.GetTypes();
            }
            catch (global::System.Reflection.ReflectionTypeLoadException e)
            {
                // The WPF stand-ins of this assembly do not load where WPF is missing (Linux).
                types = e.Types.Where(t => t != null).ToArray();
            }
            var activityTypes = types
                .Where(t => t.IsSubclassOf(typeof(ActivityInfo)) && !t.IsAbstract);
            foreach (var type in activityTypes)
            {
                if (!ActionTypeMap.TryGetValue(type.Namespace, out var action))
                {
                    action = new ActionInfo(type.Namespace);
                    ActionTypeMap.Add(type.Namespace, action);
                }
                action.Add((ActivityInfo)System.Activator.CreateInstance(type));
            }
        }

        /// <summary>
        /// The parameter's own activity, else the registered activity whose element it is; null
        /// for an element no plugin knows.
        /// </summary>
        public ActivityInfo GetActivityInfo(AmlParam param)
        {
            return param.Activity ?? ActionTypeMap.Values
                .SelectMany(a => a.GetOrderedActivities())
                .FirstOrDefault(a => a.Tag == param.Name);
        }
    }
}
