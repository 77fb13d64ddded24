using System.Collections.Generic;

namespace MireRa.Collections.Generic
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, e.g. to an ObservableCollection, which raises a change for
        /// each.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
