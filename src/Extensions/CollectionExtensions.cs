using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.Extensions
{
    /// <summary>
    /// Helpers for the lists the view models show.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the item unless the collection already holds it.
        /// </summary>
        public static void AddDistinct<T>(this ICollection<T> source, T item)
        {
            if (!source.Contains(item))
            {
                source.Add(item);
            }
        }

        /// <summary>
        /// True when the two lists do not hold the same items in the same order.
        /// </summary>
        public static bool IsDifferent(this IEnumerable<string> source, IEnumerable<string> other)
        {
            return !source.SequenceEqual(other);
        }
    }
}
