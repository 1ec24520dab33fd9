/*
 * Wraps a List<T> so that every member holds a lock on that list for the length of one call. Items
 * added through Insert go in ascending order. A sequence of calls, such as Count followed by the
 * indexer, is not atomic as a whole.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// A list whose members lock the list, so single calls from several threads do not interleave.
    /// </summary>
    internal sealed class ConcurrentList<T>
    {
        #region Private Fields

        /// <summary>
        /// Serves as both the storage and the lock object of every member.
        /// </summary>
        private readonly List<T> items = new List<T>();

        #endregion

        #region Properties

        public int Count
        {
            get { lock (this.items) return this.items.Count; }
        }

        public T this[int index]
        {
            get { lock (this.items) return this.items[index]; }
            set { lock (this.items) this.items[index] = value; }
        }

        #endregion

        #region Methods

        public void Add(T item)
        {
            lock (this.items) this.items.Add(item);
        }

        public void Clear()
        {
            lock (this.items) this.items.Clear();
        }

        public bool Contains(T item)
        {
            lock (this.items) return this.items.Contains(item);
        }

        public int IndexOf(T item)
        {
            lock (this.items) return this.items.IndexOf(item);
        }

        /// <summary>
        /// Inserts the item at its place in ascending order.
        /// </summary>
        public void Insert(T item)
        {
            lock (this.items) {
                // BinarySearch uses the default comparer and returns the complement of the
                // insertion point when the item is missing. With 10 and 30 stored, inserting 20
                // gives ~1, so the item goes to index 1. The order holds only if Add and the
                // indexer setter also keep it.
                var index = this.items.BinarySearch(item);
                this.items.Insert(index < 0 ? ~index : index, item);
            }
        }

        public void RemoveAt(int index)
        {
            lock (this.items) this.items.RemoveAt(index);
        }

        #endregion
    }
}
