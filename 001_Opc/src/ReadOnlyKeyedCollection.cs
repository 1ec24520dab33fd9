/*
 * Read-only view over a KeyedCollection that keeps a reference to it rather than a copy, so later
 * changes to the wrapped collection show through. Reads, key lookups, searches, copying and
 * enumeration all delegate to the wrapped collection. Every Add, Insert, Remove, RemoveAt, Clear
 * and indexer set reached through IList, IList<T> or ICollection<T> throws NotSupportedException.
 * IsReadOnly and IsFixedSize report true on every interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

internal sealed class ReadOnlyKeyedCollection<TKey, TItem> : IList<TItem>, IList {
    /// <summary>
    /// Never null after construction, because the constructor rejects null with
    /// ArgumentNullException.
    /// </summary>
    private KeyedCollection<TKey, TItem> _collection;

    public ReadOnlyKeyedCollection(KeyedCollection<TKey, TItem> collection) {
        Guard.ValidateNotNull(collection, "collection", false);
        _collection = collection;
    }

    /// <summary>
    /// Exposes the wrapped collection's key comparer, which decides how GetByKey and ContainsKey
    /// match keys.
    /// </summary>
    public IEqualityComparer<TKey> GetComparer() {
        return _collection.Comparer;
    }

    public int Count => _collection.Count;

    bool ICollection<TItem>.IsReadOnly => GetIsReadOnly();

    bool ICollection.IsSynchronized => GetIsSynchronized();

    object ICollection.SyncRoot => GetSyncRoot();

    bool IList.IsFixedSize => GetIsFixedSize();

    bool IList.IsReadOnly => GetIsReadOnly();

    public bool GetIsFixedSize() {
        return true;
    }

    public bool GetIsReadOnly() {
        return true;
    }

    public bool GetIsSynchronized() {
        // Self() only returns its argument. The cast is what reaches the wrapped collection's
        // explicitly implemented ICollection members.
        return ((ICollection)_collection).Self().IsSynchronized;
    }

    public object GetSyncRoot() {
        return ((ICollection)_collection).Self().SyncRoot;
    }

    object IList.this[int index] {
        get => this[index];
        set => throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    TItem IList<TItem>.this[int index] {
        get => this[index];
        set => throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    /// <summary>
    /// This is the only indexer that reads; the interface indexers forward here and throw on set.
    /// An out-of-range index throws ArgumentOutOfRangeException from the wrapped collection.
    /// </summary>
    public TItem this[int index] {
        get => _collection[index];
    }

    /// <summary>
    /// A missing key throws KeyNotFoundException from the KeyedCollection indexer rather than
    /// returning a default.
    /// </summary>
    public TItem GetByKey(TKey key) {
        return _collection[key];
    }

    public bool ContainsKey(TKey key) {
        return _collection.Contains(key);
    }

    public bool Contains(TItem item) {
        return _collection.Contains(item);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }

    int IList.Add(object value) {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    /// <summary>
    /// Both this method and IList.IndexOf cast the value, so a value that is not a TItem throws
    /// InvalidCastException.
    /// </summary>
    bool IList.Contains(object value) {
        return Contains((TItem)value);
    }

    void IList.Clear() {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    int IList.IndexOf(object value) {
        return IndexOf((TItem)value);
    }

    void IList.Insert(int index, object value) {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    void IList.Remove(object value) {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    void IList.RemoveAt(int index) {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    public void CopyTo(TItem[] array, int index) {
        _collection.CopyTo(array, index);
    }

    void ICollection<TItem>.Add(TItem item) {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    void ICollection<TItem>.Clear() {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    bool ICollection<TItem>.Remove(TItem item) {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    /// <summary>
    /// Only a TItem[] is accepted; any other array type fails the cast with InvalidCastException.
    /// </summary>
    void ICollection.CopyTo(Array array, int index) {
        CopyTo((TItem[])array, index);
    }

    public IEnumerator<TItem> GetEnumerator() {
        return _collection.GetEnumerator();
    }

    public int IndexOf(TItem item) {
        return _collection.IndexOf(item);
    }

    void IList<TItem>.Insert(int index, TItem item) {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }

    void IList<TItem>.RemoveAt(int index) {
        throw new NotSupportedException("This is a read-only collection and therefore does not support write operations.");
    }
}
