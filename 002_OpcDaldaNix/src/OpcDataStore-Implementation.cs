using System;
using System.Dynamic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Opc.Ua;

namespace Opc.DaldaNix
{
	public abstract partial class OpcData
	{
		/// <summary>
		/// Provides access to a wrapped value.
		/// </summary>
		internal interface IValueHolder
		{
			/// <summary>
			/// Gets or sets the data object of this instance.
			/// </summary>
			object Value { get; set; }
		}
		/// <summary>
		/// Defines an encodeable wrapper object for data types.
		/// </summary>
		internal class EncodeableWrapper<T0> : IValueHolder, IEncodeable, IComplexTypeInstance
		{
			private readonly Type _underlyingType;
			private ExpandedNodeId _typeId;
			private IOpcDataTypeInfo _typeInfo;
			private object _value;
			private ServiceMessageContext _context;
			private OpcEncodingType _encodingType;

			/// <summary>
			/// Initializes a new instance of the <see cref="EncodeableWrapper{T0}"/> class.
			/// </summary>
			public EncodeableWrapper()
			{
				// Array types are reduced to their element type.
				this._underlyingType = UaTypeConverter.UnwrapElementType(typeof(T0));
			}
			/// <summary>
			/// Gets the binary encoding identifier for the structure.
			/// </summary>
			ExpandedNodeId IEncodeable.BinaryEncodingId {
				get {
					var dataTypeInfo = this.ResolveTypeInfo();
					if (dataTypeInfo == null)
						return null;

					return OpcEncoding.Binary(dataTypeInfo.Encodings)?.Id?.GetExpandedNodeId();
				}
			}
			/// <summary>
			/// Gets or sets the data object of this instance.
			/// </summary>
			public object Value {
				get { return this._value; }
				set { this._value = value; }
			}
			/// <summary>
			/// Gets the data object of this instance as its type.
			/// </summary>
			public T0 Instance {
				get { return (T0)this._value; }
			}
			/// <summary>
			/// Gets data type information of this object.
			/// </summary>
			protected virtual IOpcDataTypeInfo ResolveTypeInfo()
			{
				// The type info is cached until TypeId is set.
				if (this._typeInfo == null) {
					this._typeInfo = this.CreateTypeInfo();
				}
				return this._typeInfo;
			}
			/// <summary>
			/// Gets the default type identifier for the structure.
			/// </summary>
			public ExpandedNodeId TypeId {
				get {
					// Before TypeId is set, the id is computed from the type info but not stored.
					if (this._typeId == null) {
						var dataTypeInfo = this.ResolveTypeInfo();
						if (dataTypeInfo != null) {
							return dataTypeInfo.TypeId?.GetExpandedNodeId();
						}
					}
					return this._typeId;
				}
				set {
					this._typeId = value;
					this._typeInfo = null;
				}
			}
			/// <summary>
			/// Gets the XML encoding identifier for the structure.
			/// </summary>
			ExpandedNodeId IEncodeable.XmlEncodingId {
				get {
					var dataTypeInfo = this.ResolveTypeInfo();
					if (dataTypeInfo == null)
						return null;

					return OpcEncoding.Xml(dataTypeInfo.Encodings)?.Id?.GetExpandedNodeId();
				}
			}
			/// <summary>
			/// Gets the context used to decode or encode data.
			/// </summary>
			protected ServiceMessageContext GetServiceContext()
			{
				return this._context;
			}
			/// <summary>
			/// Sets the context used to decode or encode data.
			/// </summary>
			private void SetServiceContext(ServiceMessageContext context)
			{
				this._context = context;
			}
			/// <summary>
			/// Gets the encoding type currently used to encode or decode data.
			/// </summary>
			protected OpcEncodingType GetEncodingType()
			{
				return this._encodingType;
			}
			/// <summary>
			/// Sets the encoding type currently used to encode or decode data.
			/// </summary>
			private void SetEncodingType(OpcEncodingType encodingType)
			{
				this._encodingType = encodingType;
			}
			/// <summary>
			/// Reads an object from a stream.
			/// </summary>
			/// <param name="decoder">The decoder to use.</param>
			public void Decode(IDecoder decoder)
			{
				// The context is set for the duration of the call so CreateTypeInfo can use
				// ResolveTypeDataExpanded; finally clears it.
				this.SetServiceContext(decoder.Context);
				this.SetEncodingType(DecoderExtensions.GetEncodingType(decoder));
				object dataObject = this.Value;
				IOpcDataStore dataStore = null;
				var dynamicType = this.ResolveTypeInfo() as ReflectedDataType;
				try {
					// An existing OpcData value reuses its own store; anything else gets a new
					// DynamicStructure.
					var dataObjectType = dataObject as OpcData;
					if (dataObjectType != null) {
						dataStore = dataObjectType.DataStore;
					}
					//  Create new data store if there is none
					if (dataStore == null) {
						dataStore = this.CreateDataStore();
					}
					//  Create data object if not specified
					if (dataObject == null && dataStore != null) {
						dataObject = this.CreateDataObject(dataStore);
					}
					dynamicType?.OnDeserializing(dataObject);
					//  Decode from OPC data object or OPC data store
					var decodableDataObject = dataObject as IEncodeable;
					// A value that implements IEncodeable decodes itself; otherwise the store
					// decodes.
					if (decodableDataObject != null) {
						decodableDataObject.Decode(decoder);
					}
					else {
						var decodableDataStore = dataStore as IEncodeable;
						if (decodableDataStore != null) {
							decodableDataStore.Decode(decoder);
						}
					}
					//  Update data object
					if (dataObject != null && decodableDataObject == null && !(dataObject is OpcData)) {
						var dataStoreSupportsTypeConversion = dataStore as DynamicStructure;
						if (dataStoreSupportsTypeConversion != null) {
							dataStoreSupportsTypeConversion.SaveTo(dataObject);
						}
					}
					this.Value = dataObject;
					dynamicType?.OnDeserialized(dataObject);
				}
				catch (Exception e) {
					var dynamicTypeInfo = this.ResolveTypeInfo();
					var dynamicTypeId = dynamicTypeInfo?.TypeId;
					decoder.Fail(null, null, null,
						ContainerUnwrapper.a<IOpcContainer<NodeId>>(dynamicTypeId)?.Content, TypeId ?? dynamicTypeId?.GetExpandedNodeId(), this._underlyingType, dataObject, null, e);
					throw;
				}
				finally {
					this.SetServiceContext(null);
				}
			}
			/// <summary>
			/// Writes an object to a stream.
			/// </summary>
			/// <param name="encoder">The encoder to use.</param>
			public void Encode(IEncoder encoder)
			{
				this.SetServiceContext(encoder.Context);
				this.SetEncodingType(global::EncoderExtensions.EncodingTypeOf(encoder));
				object dataObject = this.Value;
				IOpcDataStore dataStore = null;
				var dynamicType = this.ResolveTypeInfo() as ReflectedDataType;
				try {
					var dataObjectType = dataObject as OpcData;
					if (dataObjectType != null) {
						dataStore = dataObjectType.DataStore;
					}

					//  Create new data store if there is none
					if (dataStore == null) {
						dataStore = this.CreateDataStore();
					}

					//  Create data object if not specified
					if (dataObject == null) {
						dataObject = this.CreateDataObject(dataStore);
					}

					dynamicType?.OnSerializing(dataObject);

					//  Update data store
					if (dataObject != null && !(dataObject is OpcData)) {
						// The store is loaded from the CLR object before encoding so that it
						// reflects the object's current values.
						var dataStoreSupportsTypeConversion = dataStore as DynamicStructure;
						if (dataStoreSupportsTypeConversion != null) {
							dataStoreSupportsTypeConversion.LoadFrom(dataObject);
						}
					}
					//  Encode from OPC data object or OPC data store
					var decodableDataObject = dataObject as IEncodeable;
					if (decodableDataObject != null) {
						decodableDataObject.Encode(encoder);
					}
					else {
						var decodableDataStore = dataStore as IEncodeable;
						if (decodableDataStore != null) {
							decodableDataStore.Encode(encoder);
						}
					}
					this.Value = dataObject;
					dynamicType?.OnSerialized(dataObject);
				}
				catch (Exception e) {
					var dynamicTypeInfo = this.ResolveTypeInfo();
					var dynamicTypeId = dynamicTypeInfo?.TypeId;
					encoder.Fail(null, null, null,
						ContainerUnwrapper.a<IOpcContainer<NodeId>>(dynamicTypeId)?.Content, TypeId ?? dynamicTypeId?.GetExpandedNodeId(), this._underlyingType, dataObject, null, e);
					throw;
				}
				finally {
					this.SetServiceContext(null);
				}
			}
			/// <summary>
			/// Indicates whether the specified object is equal to this object.
			/// </summary>
			public bool IsEqual(IEncodeable encodeable)
			{
				// Only OpcData values with IEncodeable stores are compared; every other case
				// returns false.
				var dataObject = this.Value as OpcData;
				var otherDataObject = (encodeable as IValueHolder)?.Value as OpcData;
				if (dataObject != null && otherDataObject != null) {
					var encodeableDataStore = dataObject.DataStore as IEncodeable;
					var encodeableOtherDataStore = otherDataObject.DataStore as IEncodeable;
					if (encodeableDataStore != null && encodeableOtherDataStore != null) {
						return encodeableDataStore.IsEqual(encodeableOtherDataStore);
					}
				}
				return false;
			}
			/// <summary>
			/// Creates a copy of the current <see cref="EncodeableWrapper{T0}"/> object.
			/// </summary>
			/// <returns>A copy of the current <see cref="EncodeableWrapper{T0}"/> object.</returns>
			public virtual object MemberwiseClone()
			{
				// Neither _typeId nor the context is copied. A value that is not OpcData is shared
				// with the copy.
				var dataObject = this.Value;
				if (dataObject == null)
					return new EncodeableWrapper<T0>();

				var dataObjectType = dataObject as OpcData;
				if (dataObjectType != null) {
					var newObject = new EncodeableWrapper<T0>();
					newObject.Value = dataObjectType.DeepCopy();
					return newObject;
				}

				var newObjectNonType = new EncodeableWrapper<T0>();
				newObjectNonType.Value = dataObject;
				return newObjectNonType;
			}
			/// <summary>
			/// Creates the data type information of this object.
			/// </summary>
			protected virtual IOpcDataTypeInfo CreateTypeInfo()
			{
				//  1. Create data type information by using data object data type
				IOpcDataTypeInfo dataTypeInfo = null;
				// The type info comes first from the store of an OpcData value, then from the
				// context resolver using _typeId, then from reflection.
				var dataObject = this.Value as OpcData;
				if (dataObject != null) {
					var structureContainer = dataObject.DataStore as DynamicStructure;
					if (structureContainer != null) {
						dataTypeInfo = structureContainer.GetTypeInfo2();
					}
				}
				var callerDataType = this._underlyingType;
				//  2. Create data type information by using context ns/id
				if (dataTypeInfo == null) {
					var encodingContext = this.GetServiceContext();
					if (encodingContext != null) {
						if (this._typeId != null) {
							var dataTypeResolver = encodingContext.ResolveTypeDataExpanded;
							if (dataTypeResolver != null) {
								dataTypeInfo = dataTypeResolver(this._typeId) as IOpcDataTypeInfo;
							}
						}
					}
					//  3. Create data type information by using this caller
					if (dataTypeInfo == null || dataTypeInfo.UnderlyingType == callerDataType) {
						dataTypeInfo = ReflectedDataType.GetDataTypeOf<T0>();
					}
					//  4. Create data type information by assuming the data type
					var dataType = Value?.GetType();
					// A value whose type is a subclass of the underlying type switches to the info
					// of that subclass.
					if (dataTypeInfo == null || (dataType != null && dataType.IsSubclassOf(callerDataType))) {
						dataTypeInfo = ReflectedDataType.GetDataTypeChain(dataType);
					}
				}

				return dataTypeInfo;
			}
			/// <summary>
			/// Creates a data object for the data type of this instance.
			/// </summary>
			/// <param name="dataStore">The object's data store.</param>
			/// <returns>The created data object.</returns>
			private object CreateDataObject(IOpcDataStore dataStore)
			{
				object resultValue;
				//  1. Create a new data object by using the custom type
				var dataTypeInfo = this.ResolveTypeInfo();
				resultValue = null;
				// OpcDataObject wrappers go straight to a generic OpcDataObject.
				if (this._underlyingType != typeof(OpcDataObject)) {
					//  2. Compute encoding identifier to use: The custom encoding takes precedence.
					var typeIdToUse = dataTypeInfo.TypeId;
					var encodingIdToUse = this._typeId;
					// An explicit _typeId overrides the id from the type info.
					if (typeIdToUse == null || encodingIdToUse != null) {
						typeIdToUse = (OpcNodeId)encodingIdToUse;
					}
					//  3. Get the encoding to use
					var encodingTypeToUse = this.GetEncodingType();
					OpcEncoding dynamicDataType = ArrayHelpers.FirstElementOrDefault(OpcEncoding.Of(encodingTypeToUse, dataTypeInfo.Encodings));
					if (dynamicDataType == null) {
						dynamicDataType = new OpcEncoding(typeIdToUse, encodingTypeToUse);
					}

					//  4. Check if the current type matches the type of the data to encode
					if (dataTypeInfo.TypeId == typeIdToUse || dataTypeInfo.Encodings.Contains(dynamicDataType)) {
						//  4.1. Either use the custom type ...
						resultValue = OpcData.CreateInstance(this._underlyingType, dataStore);
					}
					else {
						//  4.2. ... or create instance by using dynamic initialization
						resultValue = OpcData.CreateObjectFor(typeIdToUse, dynamicDataType, dataStore);
					}
				}
				// Any failure to create an object falls back to OpcDataObject.
				if (resultValue == null) {
					resultValue = new OpcDataObject(dataStore);
				}

				return resultValue;
			}
			/// <summary>
			/// Creates a data store for the data type of this instance.
			/// </summary>
			/// <returns>The created data store or <c>null</c> if there is no data type information.</returns>
			private IOpcDataStore CreateDataStore()
			{
				// Without type info there is no store, and Decode then neither creates an object
				// nor reads anything.
				IOpcDataTypeInfo dataTypeInfo = this.ResolveTypeInfo();
				if (dataTypeInfo == null)
					return null;

				var dataStore = new OpcData.DynamicStructure(dataTypeInfo);
				return dataStore;
			}
		}
	}
}
