/*
 * Keeps items ordered by ascending integer version key, so the highest key is the latest. It lets
 * callers take the latest item, walk keys and items from the highest down, or fetch one exact key.
 * The entries are copied into a SortedList when the collection is built.
 */
using System.Collections.Generic;
namespace Licensing
{
    internal class VersionedCollection<TItem> where TItem : class
    {
        private readonly SortedList<int, TItem> sortedItems;
        public VersionedCollection(IDictionary<int, TItem> items)
        {
            // SortedList orders by key on construction, so the caller's dictionary order does not
            // matter: keys {3, 1, 2} are stored as 1, 2, 3.
            this.sortedItems = new SortedList<int, TItem>(items);
        }

        public TItem GetLatestItem()
        {
            if (this.sortedItems.Count == 0)
            {
                return null;
            }
            // The last slot holds the highest key; for keys 1, 2 and 3 it returns the item for 3.
            return this.sortedItems.Values[this.sortedItems.Count - 1];
        }

        public ReverseEnumerator<int, TItem> GetReverseEnumerator()
        {
            // Built over the sorted key and value lists; LicensingService reads both Key and
            // Current from it while walking from the highest key down.
            return new ReverseEnumerator<int, TItem>(sortedItems.Keys, sortedItems.Values);
        }

        /// <summary>
        /// Return item with specific key (throw exception if haven't item with specified key
        /// </summary>
        public TItem GetItemByKey(int key)
        {
            // The SortedList indexer throws KeyNotFoundException for a missing key.
            return this.sortedItems[key];
        }
    }
}
