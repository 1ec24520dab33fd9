using System.Collections.Generic;
namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a strongly typed list of <see cref="OpcValue"/> objects that can be accessed
    /// by index.
    /// </summary>
    /// 
    /// <remarks>
    /// The collection can be convertedto a native collection of the underlying type.
    /// Collection classes derived from <see cref="OpcValueCollection{T}"/> must
    /// override the <see cref="OpcValueCollection{T}.CreateItem"/> method to create
    /// their item objects.
    /// </remarks>
    public class OpcValueCollection<T> : System.Collections.ObjectModel.Collection<T>, IOpcContainer<global::Opc.Ua.DataValueCollection>, IOpcContainer where T : OpcValue {
        /// <summary>
        /// Represents the underlying collection wrapped by the current OpcValueCollection
        /// object.
        /// </summary>
        private global::Opc.Ua.DataValueCollection dataValues;
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueCollection"/> class.
        /// </summary>
        public OpcValueCollection() {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueCollection"/> class with
        /// the specified values.
        /// </summary>
        /// 
        /// <param name="list">
        /// The list of the values to insert in the collection.
        /// </param>
        public OpcValueCollection(IList<T> list) : base(list) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueCollection"/> class containing
        /// the elements of the specified native collection.
        /// of the specified collection.
        /// </summary>
        /// 
        /// <param name="collection">
        /// The collection whose elements are copied to the new list.
        /// </param>
        internal OpcValueCollection(global::Opc.Ua.DataValueCollection collection)
            : this(collection, null) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueCollection"/> class containing
        /// the elements of the specified native collection.
        /// of the specified collection.
        /// </summary>
        /// 
        /// <param name="collection">
        /// The collection whose elements are copied to the new list.
        /// </param>
        /// 
        /// <param name="serviceKind">
        /// The optional service kind used to fetch the <see cref="OpcValue"/> items.
        /// </param>
        internal OpcValueCollection(global::Opc.Ua.DataValueCollection collection, ServiceKind? serviceKind) : this() {
            // A null protocol list is rejected before any item is created.
            ArgumentGuard.Argument(collection, ResourceStringCache.Lookup(414809105), false);

            foreach (var dataValue in collection) {
                // Items are added before dataValues is assigned, so these Adds do not insert
                // duplicates into the list they were read from.
                this.Add(this.CreateItem(dataValue, serviceKind));
            }
            // From here on the protocol list is kept in step with every insert, remove, set and
            // clear.
            this.dataValues = collection;
        }

        /// <summary>
        /// Gets the underlying <see cref="global::Opc.Ua.DataValueCollection"/> instance
        /// wrapped by the current object.
        /// </summary>
        /// 
        /// <returns>
        /// The underlying <see cref="global::Opc.Ua.DataValueCollection"/> instance wrapped
        /// by the current object.
        /// </returns>
        global::Opc.Ua.DataValueCollection IOpcContainer<global::Opc.Ua.DataValueCollection>.Content {
            // Returns the underlying collection wrapped the current object.
            get { return this.dataValues; }
        }
         /// <summary>
        /// Gets the underlying instance wrapped by the current object.
        /// </summary>
        /// 
        /// <returns>
        /// The underlying instance wrapped by the current object.
        /// </returns>
        object IOpcContainer.Content {
            // Returns the underlying collection wrapped the current object.
            get { return this.dataValues; }
        }

        /// <summary>
        /// Creates a new item in the collection.
        /// </summary>
        /// 
        /// <param name="dataValue">
        /// The underlying value to create the <see cref="OpcValue"/> item.
        /// </param>
        /// 
        /// <param name="serviceKind">
        /// The optional service kind used to fetch the <see cref="OpcValue"/> items.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="OpcValue"/> that represents the result of the creation.
        /// </returns>
        internal virtual T CreateItem(global::Opc.Ua.DataValue dataValue, ServiceKind? serviceKind) {
            // Reflection looks for a constructor that takes (bool, DataValue, ServiceKind?); a T
            // without one throws here, which is why subclasses override this method.
            return (T)System.Activator.CreateInstance(typeof(T), new object[] { true, dataValue, serviceKind });
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        protected override void ClearItems() {
            base.ClearItems();
            // Clearing this collection also clears the protocol list passed in at construction.
            if (this.dataValues != null) { this.dataValues.Clear(); }
        }
        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// 
        /// <param name="index">
        /// The zero-based index at which <paramref name="item"/> should be inserted.
        /// </param>
        /// 
        /// <param name="item">
        /// The <typeparamref name="T"/> instance to insert in the collection.
        /// </param>
        protected override void InsertItem(int index, T item) {
            base.InsertItem(index, item);
            // The same DataValue instance is inserted, not a copy, at the same index, so both
            // lists keep matching positions.
            if (this.dataValues != null) { this.dataValues.Insert(index, (global::Opc.Ua.DataValue)item); }
        }
        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// 
        /// <param name="index">
        /// The zero-based index of the element to remove.
        /// </param>
        protected override void RemoveItem(int index) {
            base.RemoveItem(index);
            // The protocol list shrinks at the same index, keeping positions aligned.
            if (this.dataValues != null) { this.dataValues.RemoveAt(index); }
        }
        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// 
        /// <param name="index">
        /// The zero-based index of the element to replace.
        /// </param>
        /// 
        /// <param name="item">
        /// The new value for the element at the specified index.
        /// </param>
        protected override void SetItem(int index, T item) {
            base.SetItem(index, item);
            // The slot is replaced with the new item's own DataValue, so the two lists keep
            // referring to the same instances.
            if (this.dataValues != null) { this.dataValues[index] = (global::Opc.Ua.DataValue)item; }
        }
    }
}
