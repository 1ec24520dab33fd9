using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Opc.DaldaNix {
    /// <summary>
    /// Provides a sorted <see cref="IList"/> and <see cref="IList{T}"/> interface,
    /// which uses a binary search to maintain the sorting of elements.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    internal class OrderedList<T> : IList<T>, IList {

        #region Fields

        /// <summary>
        /// Defines the sort order for Add and Remove. IndexOf and Contains ignore it and use the
        /// element type's default equality.
        /// </summary>
        private IComparer<T> comparer;
        /// <summary>
        /// Kept sorted by comparer at all times. It is the caller's list, held by reference rather
        /// than copied, so the caller must not change it directly after construction.
        /// </summary>
        private List<T> list;
        private object syncRoot;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedList{T}"/> class.
        /// </summary>
        public OrderedList()
            : this(new List<T>(), Comparer<T>.Default) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedList{T}"/> class
        /// which stores the specified <paramref name="list"/> sorting it using
        /// the specified <paramref name="comparer"/>.
        /// </summary>
        /// <param name="list">
        /// The list containing the elements to sort.
        /// </param>
        /// <param name="comparer">
        /// The <see cref="IComparer{T}"/> implementation to use when comparing
        /// elements.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="list"/> or <paramref name="comparer"/> is <c>null</c>.
        /// </exception>
        public OrderedList(List<T> list, IComparer<T> comparer) {
            OpcEntityGuard.NotNull(list, nameof(list));
            OpcEntityGuard.NotNull(comparer, nameof(comparer));
            this.list = list;
            this.comparer = comparer;
            // Sorts the passed list in place so that later binary searches are valid. List.Sort is
            // not stable, so elements that compare equal may change their relative order.
            this.list.Sort(comparer);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedList{T}"/> class
        /// that is empty, has the specified initial <paramref name="capacity"/>,
        /// and uses the default comparer for the element type.
        /// </summary>
        /// <param name="capacity">
        /// The number of elements that the new list can initially store.
        /// </param>
        public OrderedList(int capacity)
            : this(new List<T>(capacity), Comparer<T>.Default) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedList{T}"/> class
        /// that is empty, has the specified initial <paramref name="capacity"/>,
        /// and uses the specified <paramref name="comparer"/>.
        /// </summary>
        /// <param name="capacity">
        /// The number of elements that the new list can initially store.
        /// </param>
        /// <param name="comparer">
        /// The <see cref="IComparer{T}"/> implementation to use when comparing
        /// elements.
        /// </param>
        public OrderedList(int capacity, IComparer<T> comparer)
            : this(new List<T>(capacity), comparer) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedList{T}"/> class
        /// that contains elements copied from the specified <paramref name="collection"/>
        /// and sorting them with the default comparer.
        /// </summary>
        /// <param name="collection">
        /// An <see cref="IEnumerable{T}"/> which elements are copied to the new
        /// list.
        /// </param>
        public OrderedList(IEnumerable<T> collection)
            : this(collection, Comparer<T>.Default) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedList{T}"/> class
        /// that contains elements copied from the specified <paramref name="collection"/>
        /// and sorting them with the specified <paramref name="comparer"/>.
        /// </summary>
        /// <param name="collection">
        /// An <see cref="IEnumerable{T}"/> which elements are copied to the new
        /// list.
        /// </param>
        /// <param name="comparer">
        /// The <see cref="IComparer{T}"/> implementation to use when comparing
        /// elements.
        /// </param>
        public OrderedList(IEnumerable<T> collection, IComparer<T> comparer)
            : this(new List<T>(collection), comparer) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedList{T}"/> class
        /// that is empty and uses the specified <paramref name="comparer"/>.
        /// </summary>
        /// <param name="comparer">
        /// The <see cref="IComparer{T}"/> implementation to use when comparing
        /// elements.
        /// </param>
        public OrderedList(IComparer<T> comparer)
            : this(new List<T>(), comparer) {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The cast runs before the typed setter, so a value of the wrong type throws
        /// InvalidCastException instead of InvalidOperationException.
        /// </summary>
        object IList.this[int index] {
            get { return this[index]; }
            set { this[index] = (T)value; }
        }

        public T this[int index] {
            get { return list[index]; }
            // Writing an arbitrary element at an arbitrary index could break the sort order, so
            // values can only enter through Add.
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Gets the number of elements in the list.
        /// </summary>
        public int Count {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets true if the <see cref="IList"/> is fixed in size; otherwise false.
        /// </summary>
        bool IList.IsFixedSize {
            get { return false; }
        }

        /// <summary>
        /// Gets true if the <see cref="IList{T}"/> is readonly; otherwise false.
        /// </summary>
        public bool IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread safe).
        /// </summary>
        bool ICollection.IsSynchronized {
            get { return false; }
        }

        /// <summary>
        /// Gets an <c>object</c> that can be used to synchronize access to the collection.
        /// </summary>
        object ICollection.SyncRoot {
            get {
                // The object is created lazily. CompareExchange publishes only the first object
                // created when several threads race; the losers' objects are dropped and every
                // caller reads the winner below.
                if (syncRoot == null) {
                    Interlocked.CompareExchange(ref syncRoot, new object(), null);
                }
                return syncRoot;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an item to the <see cref="IList{T}"/>.
        /// </summary>
        /// <param name="item">
        /// The object to add to the <see cref="IList{T}"/>.
        /// </param>
        void ICollection<T>.Add(T item) {
            Add(item);
        }

        /// <summary>
        /// Adds an item to the <see cref="IList"/>.
        /// </summary>
        /// <param name="value">
        /// The object to add to the <see cref="IList"/>.
        /// </param>
        /// <returns>
        /// The position into which the new element was inserted, or -1 to indicate
        /// that the item was not inserted into the collection.
        /// </returns>
        int IList.Add(object value) {
            return Add((T)value);
        }

        /// <summary>
        /// Adds an item to the <see cref="IList"/>.
        /// </summary>
        /// <param name="item">
        /// The object to add to the <see cref="IList"/>.
        /// </param>
        /// <returns>
        /// The position into which the new element was inserted, or -1 to indicate
        /// that the item was not inserted into the collection.
        /// </returns>
        public int Add(T item) {
            // Requires the list to be sorted by comparer. With [1, 3, 5], adding 4 makes the
            // search return ~2 = -3, which is complemented back to 2 and gives [1, 3, 4, 5]. If
            // equal items are already present, the search may land on any of them, so the new
            // item's place among its equals is not fixed.
            int index = list.BinarySearch(item, comparer);
            // The binary search returns the bitwise complement of the
            // insert position if no matching item was found.
            if (index < 0) index = ~index;
            // Insert the item into the list at the calculated
            // binary complement position.
            list.Insert(index, item);
            // Return the position into which the item as inserted.
            return index;
        }

        /// <summary>
        /// Removes all the elements from the <see cref="IList{T}"/>.
        /// </summary>
        public void Clear() {
            list.Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="IList"/> contains the specified
        /// value.
        /// </summary>
        /// <param name="value">
        /// The object to locate in the <see cref="IList"/>.
        /// </param>
        /// <returns>
        /// true if the <c>object</c> is found in the <see cref="IList"/>; otherwise false.
        /// </returns>
        bool IList.Contains(object value) {
            return Contains((T)value);
        }

        /// <summary>
        /// Determines whether the <see cref="IList{T}"/> contains the specified
        /// value.
        /// </summary>
        /// <param name="item">
        /// The object to locate in the <see cref="IList{T}"/>.
        /// </param>
        /// <returns>
        /// true if the <c>object</c> is found in the <see cref="IList{T}"/>;
        /// otherwise false.
        /// </returns>
        public bool Contains(T item) {
            // This is a linear search with default equality, not a binary search with comparer, so
            // it costs O(n).
            return IndexOf(item) != -1;
        }

        /// <summary>
        /// Copies the elements of the <see cref="IList"/> to an <see cref="Array"/>,
        /// starting at a particular <see cref="Array"/> index.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional <see cref="Array"/> that is the destination of the
        /// elements copied from the <see cref="IList"/>. The <see cref="Array"/> must
        /// have zero-based indexing.
        /// </param>
        /// <param name="index">
        /// The zero-based <see cref="Array"/> index at which copying begins.
        /// </param>
        void ICollection.CopyTo(Array array, int index) {
            // The target must be a T[]. Any other array type throws InvalidCastException.
            list.CopyTo((T[])array, index);
        }

        /// <summary>
        /// Copies the elements of the <see cref="IList{T}"/> to an <see cref="Array"/>,
        /// starting at a particular <see cref="Array"/> index.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional <see cref="Array"/> that is the destination of the
        /// elements copied from the <see cref="IList{T}"/>. The <see cref="Array"/> must
        /// have zero-based indexing.
        /// </param>
        /// <param name="arrayIndex">
        /// The zero-based <see cref="Array"/> index at which copying begins.
        /// </param>
        public void CopyTo(T[] array, int arrayIndex) {
            list.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator{T}"/> object that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<T> GetEnumerator() {
            // Yields the elements in sorted order. Adding or removing while enumerating
            // invalidates the enumerator.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator() {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Gets the zero-based index position of the specified value in the
        /// <see cref="IList"/>.
        /// </summary>
        /// <param name="value">
        /// The object to locate in the <see cref="IList"/>.
        /// </param>
        /// <returns>
        /// The zero-based index position of the specified value in the <see cref="IList"/>; otherwise -1.
        /// </returns>
        int IList.IndexOf(object value) {
            return IndexOf((T)value);
        }

        /// <summary>
        /// Gets the zero-based index position of the specified value in the
        /// <see cref="IList{T}"/>.
        /// </summary>
        /// <param name="item">
        /// The object to locate in the <see cref="IList{T}"/>.
        /// </param>
        /// <returns>
        /// The zero-based index position of the specified value in the <see cref="IList{T}"/>; otherwise -1.
        /// </returns>
        public int IndexOf(T item) {
            return list.IndexOf(item);
        }

        /// <summary>
        /// Always throws an <see cref="InvalidOperationException"/> since an
        /// <see cref="OrderedList{T}"/> maintains its elements sorted.
        /// </summary>
        void IList.Insert(int index, object value) {
            // Casts first, then always throws.
            Insert(index, (T)value);
        }

        /// <summary>
        /// Always throws an <see cref="InvalidOperationException"/> since an
        /// <see cref="OrderedList{T}"/> maintains its elements sorted.
        /// </summary>
        public void Insert(int index, T item) {
            // Throws for every index, even one that would keep the order, because Add alone
            // chooses the position.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="IList"/>.
        /// </summary>
        void IList.Remove(object value) {
            Remove((T)value);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="IList{T}"/>.
        /// </summary>
        /// <returns>
        /// true if item was successfully removed from the <see cref="IList{T}"/>; otherwise, false.
        /// </returns>
        public bool Remove(T item) {
            // Finds the item with comparer, not equality. When several items compare equal, it
            // removes whichever one the search lands on, which need not be the first occurrence.
            int index = list.BinarySearch(item, comparer);
            // A negative result means no element compares equal, so nothing is removed.
            if (index < 0) return false;
            list.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="IList{T}"/>.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the item to remove.
        /// </param>
        public void RemoveAt(int index) {
            // Removing at any index leaves the rest sorted, so this goes straight to the inner
            // list.
            list.RemoveAt(index);
        }

        #endregion
    }
}
