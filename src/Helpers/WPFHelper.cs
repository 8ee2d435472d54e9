using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace BelveNex.Recorder.Core.Helpers
{
    /// <summary>
    /// Tree lookups for views and behaviors that know the wanted element type only at run time.
    /// </summary>
    public static class WPFHelper
    {
        /// <summary>
        /// Walks up from start, itself included, and returns the first element of the given type,
        /// or null. Content elements such as a Run inside a TextBlock have no visual parent, so the
        /// walk goes on through their logical parent.
        /// </summary>
        public static DependencyObject GetParentDependencyObjectFromVisualTree(DependencyObject start, Type type)
        {
            var current = start;
            while (current != null && !type.IsInstanceOfType(current))
                current = current is Visual || current is Visual3D ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            return current;
        }
    }
}
