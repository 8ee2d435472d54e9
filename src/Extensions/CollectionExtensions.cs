using System.Collections.Generic;

namespace BelveNex.Recorder.Core.Extensions
{
    /// <summary>
    /// Extension helpers for collections.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the item unless the collection already holds an equal one, so a list built from
        /// several sources keeps each item once, in the order first added.
        /// </summary>
        public static void AddDistinct<T>(this ICollection<T> collection, T item)
        {
            if (!collection.Contains(item))
            {
                collection.Add(item);
            }
        }
    }
}
