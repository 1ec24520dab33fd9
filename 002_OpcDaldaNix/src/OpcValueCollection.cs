namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a strongly typed list of <see cref="OpcValue"/> objects that can be accessed
    /// by index.
    /// </summary>
    /// 
    /// <remarks>
    /// The collection can be convertedto a native collection of the underlying type.
    /// Collection classes derived from <see cref="OpcValueCollection"/> must
    /// override the <see cref="OpcValueCollection.CreateItem"/> method to create
    /// their item objects.
    /// </remarks>
    public class OpcValueCollection : OpcValueCollection<OpcValue> {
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
        public OpcValueCollection(System.Collections.Generic.IList<OpcValue> list) : base(list) {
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
            : base(collection) {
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
        internal OpcValueCollection(global::Opc.Ua.DataValueCollection collection, ServiceKind? serviceKind)
            : base(collection, serviceKind) {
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
        internal override OpcValue CreateItem(global::Opc.Ua.DataValue dataValue, ServiceKind? serviceKind) {
            // The item is built directly with the service kind, instead of through the reflection
            // path the base class uses.
            return new OpcValue(dataValue, serviceKind);
        }
    }
}
