using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The base class used to define, access and manipulate managed OPC UA data
    /// values which are derived from raw structured definitions.
    /// </summary>
    [OpcDataType(22u)]
    public abstract class OpcData {
        /// <summary>
        /// The ('private'), mutable data store for the 'OpcData' instance,
        /// which is used to manage the raw binary data which is managed by
        /// the 'OpcData' instance.
        /// </summary>
        private IOpcDataStore _dataStore;

        /// <summary>
        /// Configures the type resolvers of the 'Encodeable' factory to be able
        /// to resolve types which are registered as 'OpcDataType' attributed
        /// instances.
        /// </summary>
        static OpcData() {
            // Resolution goes through the type resolve event. Without an explicit encoding, every
            // encoding of the id is tried in the order returned by OpcEncoding.All, and the first
            // hit wins. Resolved types are returned as their wrapper so the stack can encode them.
            Opc.Ua.EncodeableFactory.TypeResolver
                = (expandedNodeId, encoding)
                    => {
                        var encodeType = default(Type);
                        // "If no encoding has been explicitly defined, check all
                        //  supported encodings in a specific order."
                        if (!encoding.HasValue) {
                            var encodings = OpcEncoding.All((OpcNodeId)expandedNodeId);
                            for (var i = 0; i < encodings.Length; i++) {
                                if (OpcData.TryResolveType((OpcNodeId)expandedNodeId, encodings[i], out encodeType)) {
                                    return OpcData.ToWrapperType(encodeType);
                                }
                            }
                        }
                        // "If an encoding was defined, check only this specific encoding."
                        else {
                            var encoding0 = new OpcEncoding((OpcNodeId)expandedNodeId, (OpcEncodingType)encoding.Value);
                            if (OpcData.TryResolveType((OpcNodeId)expandedNodeId, encoding0, out encodeType)) {
                                return OpcData.ToWrapperType(encodeType);
                            }
                        }
                        return null;
                    };
            // "Specifying the XML serialization type depending on a type."
            Opc.Ua.EncodeableFactory.XmlNameResolver
                = type
                    => {
                        // Wrapped types are unwrapped first so XML names come from the data type,
                        // not from the generic wrapper.
                        type = OpcData.ToUnwrappedType(type);

                        var attribute = AttributeHelper.GetAttribute<DataContractAttribute>(type);
                        if (attribute == null) {
                            // Without a DataContract attribute, the XML namespace comes from the
                            // XML encoding, then the type id, then the CLR namespace. The local
                            // name is always the type descriptor.
                            var encodingNamespace = OpcEncoding.Xml(TypeHierarchy.GetDataTypeEncodings(type))?.Namespace?.Value;
                            if (encodingNamespace == null) {
                                var typeIdNamespace = TypeHierarchy.GetDataTypeId(type)?.Namespace?.Value;
                                if (typeIdNamespace == null) {
                                    return new XmlQualifiedName(TypeHierarchy.GetDescriptor(type), type.Namespace);
                                }
                                return new XmlQualifiedName(TypeHierarchy.GetDescriptor(type), typeIdNamespace);
                            }
                            return new XmlQualifiedName(TypeHierarchy.GetDescriptor(type), encodingNamespace);
                        }

                        // "If the custom attribute is set to an empty name, use the
                        //  type's name and the attribute's namespace."
                        if (String.IsNullOrEmpty(attribute.Name)) {
                            return new XmlQualifiedName(TypeHierarchy.GetDescriptor(type), attribute.Namespace);
                        }

                        return new XmlQualifiedName(attribute.Name, attribute.Namespace);
                    };
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcData"/> class.
        /// </summary>
        /// <param name="dataStore">
        ///     The (mutable) data store which is used to manage the raw binary data
        ///     which is managed by the <see cref="OpcData"/> instance.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     The specified data store is <c>null</c> (<c>Nothing</c> in Visual Basic).
        /// </exception>
        [Android.Runtime.Preserve]
        protected OpcData(IOpcDataStore dataStore) {
            Guard.ThrowIfNullDeep(dataStore, "dataStore", false);
            this.InitializeDataStore(dataStore);
        }

        /// <summary>
        /// Occurs when the <see cref="OpcData"/> system needs to resolve
        /// a specific data type by an encoding.
        /// </summary>
        public static event OpcTypeResolveEventHandler TypeResolve;

        /// <summary>
        /// Creates an instance of the data <see cref="Type"/> which is associated
        /// with the specified data <paramref name="dataTypeId"/> by resolving the associated type using
        /// the specified data <paramref name="dataTypeEncoding">type encoding</paramref>.
        /// </summary>
        /// <param name="dataTypeId">
        ///     The node identifier of the data type whose data
        ///     <see cref="Type"/> is to be resolved.
        /// </param>
        /// <param name="dataTypeEncoding">
        ///     The encoding of the data type whose data <see cref="Type"/>
        ///     is to be resolved.
        /// </param>
        /// <param name="dataStore">
        ///     The (mutable) data store which is used to manage the raw binary data
        ///     which is managed by the resolved instance.
        /// </param>
        /// <returns>
        ///     The instance of the <see cref="Type"/> associated with the specified
        ///     <paramref name="dataTypeId"/> using the specified <paramref name="dataTypeEncoding">encoding</paramref>
        ///     of its data, if successful; otherwise <c>null</c> (<c>Nothing</c> in Visual Basic).
        /// </returns>
        internal static Object CreateFromTypeId(OpcNodeId dataTypeId, OpcEncoding dataTypeEncoding, IOpcDataStore dataStore) {
            Guard.ThrowIfNullDeep(dataTypeId, "dataTypeId", false);
            Guard.ThrowIfNullDeep(dataTypeEncoding, "dataTypeEncoding", false);
            Guard.ThrowIfNullDeep(dataStore, "dataStore", false);

            // "Create a new instance of the registered type."
            var o = OpcData.CreateInstanceFromTypeInfo(dataTypeId, dataTypeEncoding, dataStore);
            // "In case there is no registered type information, resolve the type
            //  to create a new instance using the type resolve event."
            if (o == null && OpcData.TryResolveType(dataTypeId, dataTypeEncoding, out var dataType)) {
                o = OpcData.CreateInstance(dataType, dataStore);
            }
            return o;
        }

        /// <summary>
        /// Attempts to resolve the data <paramref name="typeId"/> to the associated
        /// native <see cref="Type"/> for the specified data <paramref name="typeEncoding"/>.
        /// </summary>
        /// <param name="typeId">
        ///     The node identifier of the type to resolve.
        /// </param>
        /// <param name="typeEncoding">
        ///     The encoding of the type to resolve.
        /// </param>
        /// <param name="resolvedType">
        ///     When this method returns, the resolved <see cref="Type"/> will be
        ///     returned, if successful; otherwise <c>null</c> (<c>Nothing</c> in Visual Basic).
        /// </param>
        /// <returns>
        ///     <c>true</c> if the data <paramref name="typeId"/> for the specified data
        ///     <paramref name="typeEncoding"/> could be resolved and the resulting type
        ///     is set to the <paramref name="resolvedType"/>; otherwise <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///     The specified type id is <c>null</c> (<c>Nothing</c> in Visual Basic).
        ///     -or-
        ///     The specified type encoding is <c>null</c> (<c>Nothing</c> in Visual Basic).
        /// </exception>
        internal static Boolean TryResolveType(OpcNodeId typeId, OpcEncoding typeEncoding, out Type resolvedType) {
            Guard.ThrowIfNullDeep(typeId, "typeId", false);
            Guard.ThrowIfNullDeep(typeEncoding, "typeEncoding", false);

            resolvedType = null;
            var e = new OpcTypeResolveEventArgs(typeId, typeEncoding);
            // Handlers are invoked one by one until one of them sets a resolved type. Later
            // handlers are not called after that, and each handler sees the type set by the
            // handlers before it.
            var eventHandlers = OpcData.TypeResolve?.GetInvocationList();
            if (eventHandlers != null) {
                for (var i = 0; i < eventHandlers.Length; i++) {
                    eventHandlers[i].DynamicInvoke(null, e);
                    resolvedType = e.ResolvedType;
                    if (resolvedType != null) {
                        break;
                    }
                }
            }
            return resolvedType != null;
        }

        /// <summary>
        /// Creates an instance of the data <see cref="Type"/> which is defined
        /// by the data type information associated with the specified
        /// data <paramref name="dataTypeId"/> or <paramref name="dataTypeEncoding">encoding</paramref>
        /// of the type.
        /// </summary>
        /// <param name="dataTypeId">
        ///     The node identifier of the data type whose data <see cref="Type"/>
        ///     is to be resolved.
        /// </param>
        /// <param name="dataTypeEncoding">
        ///     The encoding of the data type whose data <see cref="Type"/> is to be
        ///     resolved.
        /// </param>
        /// <param name="dataStore">
        ///     The (mutable) data store which is used to manage the raw binary data
        ///     which is managed by the resolved instance.
        /// </param>
        /// <returns>
        ///     The instance of the <see cref="Type"/> associated with the
        ///     specified <paramref name="dataTypeId"/> or
        ///     <paramref name="dataTypeEncoding"/> of its data; otherwise
        ///     <c>null</c> (<c>Nothing</c> in Visual Basic), if information
        ///     about the specified data type is missing.
        /// </returns>
        private static Object CreateInstanceFromTypeInfo(OpcNodeId dataTypeId, OpcEncoding dataTypeEncoding, IOpcDataStore dataStore) {
            var instance = (Object)null;
            // "Resolve the data type information regarding the target node id."
            var dataTypeInfo = OpcData.GetTypeInfo(dataTypeId);
            // "If there is no type information registered for the node id,
            //  use the type information registered for the encoding."
            if (dataTypeInfo == null) {
                // Type information registered for the id wins over information registered for the
                // encoding.
                dataTypeInfo = OpcData.GetTypeInfo(dataTypeEncoding);
            }
            // "If type information on that data type is available locally, try
            //  to use this information to create an instance of that type."
            if (dataTypeInfo != null) {
                var underlyingType = dataTypeInfo.UnderlyingType;
                if (underlyingType != null) {
                    instance = OpcData.CreateInstance(underlyingType, dataStore);
                }
            }
            return instance;
        }

        /// <summary>
        /// Creates an instance of the specified data <see cref="Type"/> utilizing the
        /// specified data store to manage the type-related structured, raw binary OPC UA data.
        /// </summary>
        /// <param name="dataType">
        ///     The native <see cref="Type"/> to create an instance of.
        /// </param>
        /// <param name="dataStore">
        ///     The (mutable) data store which is used to manage data related to
        ///     the <see cref="Type"/> because the type itself could provide
        ///     immutable data only.
        /// </param>
        /// <returns>
        ///     An instance of the specified data <paramref name="dataType"/>; otherwise
        ///     <c>null</c> (<c>Nothing</c> in Visual Basic), if the instance
        ///     could not be created.
        /// </returns>
        private static Object CreateInstance(Type dataType, IOpcDataStore dataStore) {
            var instance = (Object)null;
            // "Resolve the type without its wrapper type."
            var dataValueType = OpcData.ToUnwrappedType(dataType);
            try {
                // "The data type is derived from the OpcData and uses the internal
                //  hooked up data store to manage the raw binary data."
                if (dataValueType.IsSubclassOf(typeof(OpcData))) {
                    // OpcData subclasses need a constructor taking the data store, and other types
                    // need a parameterless one. RegisterType checks both rules for classes.
                    instance = Activator.CreateInstance(dataValueType, dataStore);
                }
                // "Otherwise the data type should be a complex type definition
                //  which just provides properties and fields which
                //  need to be managed outside of the type itself."
                else {
                    instance = Activator.CreateInstance(dataValueType);
                }
            } catch (Exception) { }
            return instance;
        }

        /// <summary>
        /// Gets the ('protected'), mutable data store for the
        /// <see cref="OpcData"/> instance, which is used to manage the
        /// raw binary data which is managed by the <see cref="OpcData"/>
        /// instance.
        /// </summary>
        protected internal IOpcDataStore DataStore => _dataStore;

        /// <summary>
        /// Initializes the mutable data store for the <see cref="OpcData"/>
        /// instance, which is used to manage the raw binary data which is
        /// managed by the <see cref="OpcData"/> instance.
        /// </summary>
        /// <param name="dataStore">
        /// The (mutable) data store which is used to initialize the underlying
        /// mutable data store for the <see cref="OpcData"/> instance.
        /// </param>
        private void InitializeDataStore(IOpcDataStore dataStore) {
            _dataStore = dataStore;
        }

        /// <summary>
        /// Indicates whether the specified type is a data type which is applicable
        /// for the serialization and deserialization process.
        /// </summary>
        /// <param name="type">
        /// The type to check whether it is a data type which is applicable for the
        /// serialization and deserialization process.
        /// </param>
        /// <returns>
        /// <c>true</c> if the type is a data type which is applicable for the
        /// serialization and deserialization process; otherwise <c>false</c>.
        /// </returns>
        internal static Boolean IsDataType(Type type) {
            if (type == null) {
                return false;
            }
            // Enums count as data types without an encoding attribute. Every other type needs one,
            // and all data types need the data type attribute and must not be abstract.
            var anyCoding = type.IsEnum
                // "Enum types may define an encoding, but do not need to."
                || AttributeHelper.IsDefined<OpcDataTypeEncodingAttribute>(type);
            return !type.IsAbstract
                && anyCoding
                && AttributeHelper.IsDefined<OpcDataTypeAttribute>(type);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        protected internal virtual Object DeepCopy() {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        protected internal virtual Object ShallowCopy() {
            return this.MemberwiseClone();
        }

        #region Cast()

        internal static Object WrapValue(Object value) {
            return OpcData.WrapValueAs(value, null);
        }

        internal static Object WrapValueAs(Object value, Type dataType) {
            if (dataType == null) {
                dataType = value?.GetType() ?? typeof(Object);
            }
            if (value == null) {
                return OpcData.CastNull(dataType);
            }
            var valueArray = value as Array;
            // Arrays of wrappers are unwrapped element by element into an array of the plain
            // element type.
            if (valueArray != null && TypeHierarchy.Implements(ConversionExtensions.GetElementType<Array>(valueArray), typeof(IValueHolder))) {
                return OpcData.Cast(dataType, valueArray);
            }
            var valueHolder = value as IValueHolder;
            if (valueHolder != null) {
                return valueHolder.GetValue();
            }
            return value;
        }

        internal static Object UnwrapValue(Object value) {
            return OpcData.UnwrapValueAs(value, null);
        }

        internal static Object UnwrapValueAs(Object value, Type dataType) {
            if (dataType == null) {
                dataType = value?.GetType() ?? typeof(Object);
            }
            if (value == null) {
                return OpcData.CastTo(dataType);
            }
            if (value is Array valueArray) {
                return OpcData.CastTo(dataType, valueArray);
            }
            return OpcData.CastToWrapper(value, dataType);
        }

        private static Object Cast(Type dataType, Array valueArray) {
            var dataValueType = OpcData.ToUnwrappedType(dataType);
            var elementDataType = dataValueType;
            if (dataValueType.IsArray) {
                elementDataType = dataValueType.GetElementType();
            }
            return valueArray.Rank == 1
                ? OpcData.CastSingleRankArray(valueArray, elementDataType)
                : OpcData.CastMultiRankArray(valueArray, elementDataType);
        }

        private static Array CastSingleRankArray(Array valueArray, Type elementDataType) {
            var dataValues = Array.CreateInstance(elementDataType, valueArray.Length);
            for (var i = 0; i < valueArray.Length; i++) {
                if (valueArray.GetValue(i) is IValueHolder wrapper) {
                    // Elements that are not wrappers stay at the element type's default.
                    dataValues.SetValue(wrapper.GetValue(), i);
                }
            }
            return dataValues;
        }

        private static Array CastMultiRankArray(Array valueArray, Type elementDataType) {
            // "Create the lengths parameter for the new array."
            var rank = valueArray.Rank;
            var lengths = new long[rank];
            // The length of every dimension is copied so the new array has the same shape.
            for (var j = 0; j < rank; j++) {
                lengths[j] = valueArray.GetLongLength(j);
            }
            // "Create the indexer parameter to keep track of the current
            //  position in the matrix."
            var indexes = new long[rank];
            // "Create a new array of the provided element type with the target lengths."
            var dataValues = Array.CreateInstance(elementDataType, lengths);
            // "Loop through the target matrix and copy over the input values."
            for (var i = 0; i < dataValues.Length; i++) {
                if (valueArray.GetValue(indexes) is IValueHolder wrapper) {
                    dataValues.SetValue(wrapper.GetValue(), indexes);
                }
                // "Prepare the next slot of the array and check if the
                //  higher dimensions must be updated too."
                indexes[indexes.Length - 1]++;
                for (var k = rank - 1; k >= 0; k--) {
                    // A dimension that is in range and not zero stops the carry. A zero after a
                    // carry lets the carry move to the next dimension up.
                    if (indexes[k] > 0 && indexes[k] < lengths[k]) {
                        break;
                    }
                    indexes[k] = 0;
                    if (k > 0) {
                        indexes[k - 1]++;
                    }
                }
            }
            return dataValues;
        }

        private static Object CastNull(Type dataType) {
            var dataValueType = OpcData.ToUnwrappedType(dataType);
            // A null of a value type becomes the default of the unwrapped type, so a null wrapped
            // int yields 0 and not null.
            return dataValueType.IsValueType ? Activator.CreateInstance(dataValueType) : null;
        }

        private static Object CastTo(Type dataType, Array valueArray) {
            var dataValueType = OpcData.ToWrapperType(dataType);
            var elementDataType = dataValueType;
            if (dataValueType.IsArray) {
                elementDataType = dataValueType.GetElementType();
            }
            return valueArray.Rank == 1
                ? OpcData.CastTo_SingleRankArray(valueArray, elementDataType)
                : OpcData.CastTo_MultiRankArray(valueArray, elementDataType);
        }

        private static Array CastTo_SingleRankArray(Array valueArray, Type elementDataType) {
            var dataValues = Array.CreateInstance(elementDataType, valueArray.Length);
            for (var i = 0; i < valueArray.Length; i++) {
                var dataValue = valueArray.GetValue(i);
                // Each element gets its own new wrapper of the element type holding the original
                // value.
                var wrapper = Activator.CreateInstance(elementDataType) as IValueHolder;
                wrapper.SetValue(dataValue);
                dataValues.SetValue(wrapper, i);
            }
            return dataValues;
        }

        private static Array CastTo_MultiRankArray(Array valueArray, Type elementDataType) {
            // "Create the lengths parameter for the new array."
            var rank = valueArray.Rank;
            var lengths = new long[rank];
            for (var j = 0; j < rank; j++) {
                lengths[j] = valueArray.GetLongLength(j);
            }
            // "Create the indexer parameter to keep track of the current
            //  position in the matrix."
            var indexes = new long[rank];
            // "Create a new array of the provided element type with the target lengths."
            var dataValues = Array.CreateInstance(elementDataType, lengths);
            // "Loop through the target matrix and copy over the input values."
            for (var i = 0; i < valueArray.Length; i++) {
                var dataValue = valueArray.GetValue(indexes);
                var wrapper = Activator.CreateInstance(elementDataType) as IValueHolder;
                wrapper.SetValue(dataValue);
                dataValues.SetValue(wrapper, indexes);
                // "Prepare the next slot of the array and check if the
                //  higher dimensions must be updated too."
                indexes[indexes.Length - 1]++;
                for (var k = rank - 1; k >= 0; k--) {
                    if (indexes[k] > 0 && indexes[k] < lengths[k]) {
                        break;
                    }
                    indexes[k] = 0;
                    if (k > 0) {
                        indexes[k - 1]++;
                    }
                }
            }
            return dataValues;
        }

        private static Object CastToWrapper(Object value, Type dataType) {
            var wrapper = Activator.CreateInstance(OpcData.ToWrapperType(dataType)) as IValueHolder;
            wrapper.SetValue(value);
            return wrapper;
        }

        private static Object CastTo(Type dataType) {
            // A null of a value type yields an empty wrapper, while null of a reference type stays
            // null.
            if (dataType.IsValueType) {
                return Activator.CreateInstance(OpcData.ToWrapperType(dataType));
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Registers the specified data type with the <see cref="OpcData"/> type system.
        /// </summary>
        /// <typeparam name="T">
        /// The data type to be registered.
        /// </typeparam>
        public static void RegisterType<T>() {
            OpcData.RegisterType(typeof(T));
        }

        /// <summary>
        /// Registers the specified data type with the <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="dataType">
        /// The data type to be registered.
        /// </param>
        public static void RegisterType(Type dataType) {
            Guard.ThrowIfNullDeep(dataType, "dataType", false);
            var dataTypeId = TypeHierarchy.GetDataTypeId(dataType);
            if (dataTypeId == null) {
                throw new ArgumentException("The " + TypeHierarchy.GetDescriptor(dataType) + " does not define the 'OpcDataTypeAttribute'. Either define the attribute on the type or use the RegisterType(...) method which accepts explicit data type information.");
            }
            OpcData.RegisterType(dataType, dataTypeId);
        }

        /// <summary>
        /// Registers the specified data type with the <see cref="OpcData"/> type system.
        /// </summary>
        /// <typeparam name="T">
        /// The data type to be registered.
        /// </typeparam>
        /// <param name="dataTypeId">
        /// The node identifier of the data type.
        /// </param>
        public static void RegisterType<T>(OpcNodeId dataTypeId) {
            Guard.ThrowIfNullDeep(dataTypeId, "dataTypeId", false);
            OpcData.RegisterType(typeof(T), dataTypeId, (OpcName)TypeHierarchy.GetDescriptor(typeof(T)));
        }

        /// <summary>
        /// Registers the specified data type with the <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="dataType">
        /// The data type to be registered.
        /// </param>
        /// <param name="dataTypeId">
        /// The node identifier of the data type.
        /// </param>
        public static void RegisterType(Type dataType, OpcNodeId dataTypeId) {
            Guard.ThrowIfNullDeep(dataType, "dataType", false);
            Guard.ThrowIfNullDeep(dataTypeId, "dataTypeId", false);
            OpcData.RegisterType(dataType, dataTypeId, (OpcName)TypeHierarchy.GetDescriptor(dataType));
        }

        /// <summary>
        /// Registers the specified data type with the <see cref="OpcData"/> type system.
        /// </summary>
        /// <typeparam name="T">
        /// The data type to be registered.
        /// </typeparam>
        /// <param name="dataTypeId">
        /// The node identifier of the data type.
        /// </param>
        /// <param name="dataTypeEncodings">
        /// The encodings of the data type.
        /// </param>
        public static void RegisterType<T>(OpcNodeId dataTypeId, params OpcEncoding[] dataTypeEncodings) {
            Guard.ThrowIfNullDeep(dataTypeId, "dataTypeId", false);
            Guard.ThrowIfNullDeep(dataTypeEncodings, "dataTypeEncodings", true);
            OpcData.RegisterType(typeof(T), dataTypeId, dataTypeEncodings);
        }

        /// <summary>
        /// Registers the specified data type with the <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="dataType">
        /// The data type to be registered.
        /// </param>
        /// <param name="dataTypeId">
        /// The node identifier of the data type.
        /// </param>
        /// <param name="dataTypeEncodings">
        /// The encodings of the data type.
        /// </param>
        public static void RegisterType(Type dataType, OpcNodeId dataTypeId, params OpcEncoding[] dataTypeEncodings) {
            Guard.ThrowIfNullDeep(dataType, "dataType", false);
            Guard.ThrowIfNullDeep(dataTypeId, "dataTypeId", false);
            Guard.ThrowIfNullDeep(dataTypeEncodings, "dataTypeEncodings", true);
            OpcData.RegisterType(dataType, dataTypeId, (OpcName)TypeHierarchy.GetDescriptor(dataType), dataTypeEncodings);
        }

        /// <summary>
        /// Registers the data types of the specified assembly with the
        /// <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="assembly">
        /// The assembly of the data types to be registered.
        /// </param>
        public static void RegisterTypes(Assembly assembly) {
            Guard.ThrowIfNullDeep(assembly, "assembly", false);
            OpcData.RegisterTypes(AssemblyTypeExtensions.GetLoadableTypes(assembly));
        }

        /// <summary>
        /// Registers the specified data types with the <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="dataTypes">
        /// The data types to be registered.
        /// </param>
        public static void RegisterTypes(IEnumerable<Type> dataTypes) {
            Guard.ThrowIfNullDeep(dataTypes, "dataTypes", false);
            // Types are registered by increasing namespace length, so types in shorter namespaces
            // are registered first.
            foreach (var dataType in TypeHierarchy.Filter(dataTypes, OpcData.IsDataType).OrderBy(x => x.Namespace.Length)) {
                OpcData.RegisterType(dataType);
            }
        }

        /// <summary>
        /// Registers the specified data types with the <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="dataType">
        /// The data type to be registered.
        /// </param>
        /// <param name="dataTypes">
        /// The further data types to be registered.
        /// </param>
        public static void RegisterTypes(Type dataType, params Type[] dataTypes) {
            Guard.ThrowIfNullDeep(dataType, "dataType", false);
            Guard.ThrowIfNullDeep(dataTypes, "dataTypes", false);
            OpcData.RegisterTypes(new[] { dataType }.Concat(dataTypes));
        }

        /// <summary>
        /// Unregisters the specified data type from the <see cref="OpcData"/> type system.
        /// </summary>
        /// <typeparam name="T">
        /// The data type to be unregistered.
        /// </typeparam>
        public static void UnregisterType<T>() {
            OpcData.UnregisterDataType(typeof(T));
        }

        /// <summary>
        /// Unregisters the specified data type from the <see cref="OpcData"/> type system.
        /// </summary>
        /// <typeparam name="T">
        /// The data type to be unregistered.
        /// </typeparam>
        /// <param name="dataTypeId">
        /// The node identifier of the data type.
        /// </param>
        public static void UnregisterType<T>(OpcNodeId dataTypeId) {
            Guard.ThrowIfNullDeep(dataTypeId, "dataTypeId", false);
            OpcData.UnregisterType(typeof(T), dataTypeId);
        }

        /// <summary>
        /// Unregisters the specified data type from the <see cref="OpcData"/> type system.
        /// </summary>
        /// <typeparam name="T">
        /// The data type to be unregistered.
        /// </typeparam>
        /// <param name="dataTypeId">
        /// The node identifier of the data type.
        /// </param>
        /// <param name="dataTypeEncodings">
        /// The encodings of the data type.
        /// </param>
        public static void UnregisterType<T>(OpcNodeId dataTypeId, params OpcEncoding[] dataTypeEncodings) {
            Guard.ThrowIfNullDeep(dataTypeId, "dataTypeId", false);
            Guard.ThrowIfNullDeep(dataTypeEncodings, "dataTypeEncodings", true);
            OpcData.UnregisterType(typeof(T), dataTypeId, dataTypeEncodings);
        }

        /// <summary>
        /// Recursively unregisters the data types of the specified assembly and
        /// their nested data types from the <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="assembly">
        /// The assembly of the data types to be unregistered.
        /// </param>
        public static void UnregisterTypes(Assembly assembly) {
            Guard.ThrowIfNullDeep(assembly, "assembly", false);
            OpcData.UnregisterTypes(AssemblyTypeExtensions.GetLoadableTypes(assembly));
        }

        /// <summary>
        /// Recursively unregisters the specified data types and their nested
        /// data types from the <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="dataTypes">
        /// The data types to be unregistered.
        /// </param>
        public static void UnregisterTypes(IEnumerable<Type> dataTypes) {
            Guard.ThrowIfNullDeep(dataTypes, "dataTypes", false);
            foreach (var dataType in dataTypes) {
                if (dataType != null) {
                    if (OpcData.IsDataType(dataType)) {
                        OpcData.UnregisterDataType(dataType);
                    }
                    // Nested data types are unregistered recursively even when the outer type is
                    // not a data type itself.
                    OpcData.UnregisterTypes(TypeHierarchy.GetNestedDataTypes(dataType));
                }
            }
        }

        /// <summary>
        /// Recursively unregisters the specified data types and their nested
        /// data types from the <see cref="OpcData"/> type system.
        /// </summary>
        /// <param name="dataType">
        /// The data type to be unregistered.
        /// </param>
        /// <param name="dataTypes">
        /// The further data types to be unregistered.
        /// </param>
        public static void UnregisterTypes(Type dataType, params Type[] dataTypes) {
            Guard.ThrowIfNullDeep(dataType, "dataType", false);
            Guard.ThrowIfNullDeep(dataTypes, "dataTypes", false);
            OpcData.UnregisterTypes(new[] { dataType }.Concat(dataTypes));
        }

        /// <summary>
        /// Registers all known data types with the factory using the specified
        /// namespace <paramref name="resolver"/>.
        /// </summary>
        /// <param name="resolver">
        /// The namespace resolver which is used to resolve the associated
        /// expanded node ids of the known, registered data types.
        /// </param>
        internal static void RegisterEncodeableFactory(IOpcNamespaceResolver resolver) {
            Guard.ThrowIfNullDeep(resolver, "resolver", false);
            var factory = Opc.Ua.EncodeableFactory.GlobalFactory;
            // Types from both type systems are registered with the global factory under their type
            // id and every encoding id. All ids are resolved through the given namespace resolver.
            foreach (var dataTypeInfo in OpcDataTypeSystem.GetBinaryInstance().SnapshotTypes().Concat(OpcDataTypeSystem.GetXmlInstance().SnapshotTypes())) {
                var dataType = dataTypeInfo.UnderlyingType;
                if (dataType != null) {
                    var dataValueType = OpcData.ToWrapperType(dataType);
                    var typeIds = new[] { dataTypeInfo.TypeId }.Concat(dataTypeInfo.Encodings.Select(x => x.Id));
                    foreach (var typeId in typeIds.ToArray()) {
                        var expandedTypeId = typeId.Resolve(resolver).ToExpandedNodeId();
                        factory.AddEncodeableType(expandedTypeId, dataValueType);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the specified type from the list of known types.
        /// </summary>
        /// <param name="dataType">The data type which is to be removed from the list of known types.</param>
        internal static void UnregisterDataType(Type dataType) {
            Guard.ThrowIfNullDeep(dataType, "dataType", false);
            var dataTypeId = TypeHierarchy.GetDataTypeId(dataType);
            if (dataTypeId != null) {
                OpcData.UnregisterType(dataType, dataTypeId);
            }
        }

        #region Private Functions

        private static void RegisterType(Type dataType, OpcNodeId dataTypeId, OpcName name) {
            var dataTypeEncodings = TypeHierarchy.GetDataTypeEncodings(dataType);
            // Non-enum types need at least one encoding. Enums may have none and are still added
            // to both type systems.
            if (!dataType.IsEnum && dataTypeEncodings.Length == 0) {
                throw new ArgumentException("The " + TypeHierarchy.GetDescriptor(dataType) + " does not define at least one 'OpcDataTypeEncodingAttribute'. Either define the attribute on the type or use the RegisterType(...) method which accepts explicit data type information for the encoding of the type.");
            }
            OpcData.RegisterType(dataType, dataTypeId, name, dataTypeEncodings);
        }

        private static void RegisterType(Type dataType, OpcNodeId dataTypeId, OpcName name, OpcEncoding[] dataTypeEncodings) {
            // The constructor rules checked here match what CreateInstance calls later, so a bad
            // type fails when it is registered and not during decoding.
            if (dataType.IsClass) {
                if (dataType.IsSubclassOf(typeof(OpcData))) {
                    if (dataType.GetConstructor(new[] { typeof(IOpcDataStore) }) == null) {
                        throw new ArgumentException("The type '" + TypeHierarchy.GetDescriptor(dataType) + "' does not define a public accessible constructor accepting an instance of the 'IOpcDataStore' interface.");
                    }
                }
                else {
                    if (dataType.GetConstructor(Type.EmptyTypes) == null) {
                        throw new ArgumentException("The type '" + TypeHierarchy.GetDescriptor(dataType) + "' does not define a public accessible parameterless constructor.");
                    }
                }
            }
            var dataTypeInfo = DataTypeInfo.Register(dataType, dataTypeId, name, dataTypeEncodings);
            if (dataTypeInfo != null) {
                var typeSystemBinary = OpcDataTypeSystem.GetBinaryInstance();
                var typeSystemXml = OpcDataTypeSystem.GetXmlInstance();
                if (dataType.IsEnum) {
                    typeSystemBinary.AddType(dataTypeInfo);
                    typeSystemXml.AddType(dataTypeInfo);
                }
                else {
                    for (var i = 0; i < dataTypeEncodings.Length; i++) {
                        var dataTypeEncoding = dataTypeEncodings[i];
                        if (dataTypeEncoding != null) {
                            switch (dataTypeEncoding.Type) {
                                case OpcEncodingType.Binary:
                                    typeSystemBinary.AddType(dataTypeInfo);
                                    break;
                                case OpcEncodingType.Xml:
                                    typeSystemXml.AddType(dataTypeInfo);
                                    break;
                            }
                        }
                    }
                }
                var typeIds = new[] { dataTypeId }.Concat(dataTypeEncodings.Select(x => x.Id)).ToArray();
                var serializableType = dataType;
                // Enums are registered with the factory as themselves, and all other types through
                // their wrapper type.
                if (!serializableType.IsEnum) {
                    serializableType = OpcData.ToWrapperType(dataType);
                }
                var factory = Opc.Ua.EncodeableFactory.GlobalFactory;
                for (var i = 0; i < typeIds.Length; i++) {
                    var expandedTypeId = typeIds[i].ToExpandedNodeId();
                    factory.AddEncodeableType(expandedTypeId, serializableType);
                }
            }
        }

        private static void UnregisterType(Type dataType, OpcNodeId dataTypeId) {
            var dataTypeEncodings = TypeHierarchy.GetDataTypeEncodings(dataType);
            OpcData.UnregisterType(dataType, dataTypeId, dataTypeEncodings);
        }

        private static void UnregisterType(Type dataType, OpcNodeId dataTypeId, OpcEncoding[] dataTypeEncodings) {
            // Removal is done with the same id set used for registration, the type id plus every
            // encoding id.
            var dataTypeInfo = DataTypeInfo.GetOrCreateHierarchyTypeInfo(dataType);
            if (dataTypeInfo != null) {
                DataTypeInfo.Unregister(dataType);
                var typeSystemBinary = OpcDataTypeSystem.GetBinaryInstance();
                var typeSystemXml = OpcDataTypeSystem.GetXmlInstance();
                if (dataType.IsEnum) {
                    typeSystemBinary.RemoveType(dataTypeInfo);
                    typeSystemXml.RemoveType(dataTypeInfo);
                }
                else {
                    for (var i = 0; i < dataTypeEncodings.Length; i++) {
                        var dataTypeEncoding = dataTypeEncodings[i];
                        if (dataTypeEncoding != null) {
                            switch (dataTypeEncoding.Type) {
                                case OpcEncodingType.Binary:
                                    typeSystemBinary.RemoveType(dataTypeInfo);
                                    break;
                                case OpcEncodingType.Xml:
                                    typeSystemXml.RemoveType(dataTypeInfo);
                                    break;
                            }
                        }
                    }
                }
                var typeIds = new[] { dataTypeId }.Concat(dataTypeEncodings.Select(x => x.Id)).ToArray();
                var factory = Opc.Ua.EncodeableFactory.GlobalFactory;
                for (var i = 0; i < typeIds.Length; i++) {
                    var expandedTypeId = typeIds[i].ToExpandedNodeId();
                    factory.RemoveEncodeableType(expandedTypeId);
                }
            }
        }

        #endregion

        /// <summary>
        /// Resolves the specific <see cref="Type"/> which uniquely identifies the
        /// data type with the specified type identifier. <see langword="null"/>
        /// (<see langword="Nothing"/> in Visual Basic) is returned, if there is
        /// no registered type matching the specified type identifier.
        /// </summary>
        /// <param name="typeId">
        ///     The node identifier of the data type which is to be resolved to its specific <see cref="Type"/> instance.
        /// </param>
        /// <returns>
        /// A <see cref="Type"/> which uniquely identifies the data type with
        /// the specified type identifier.
        /// </returns>
        public static Type GetType(OpcNodeId typeId) {
            Guard.ThrowIfNullDeep(typeId, "typeId", false);
            return OpcData.GetTypeInfo(typeId)?.UnderlyingType;
        }

        /// <summary>
        /// Attempts to resolve the data <typeparamref name="T"/> to the associated
        /// data type information.
        /// </summary>
        /// <typeparam name="T">
        /// The type to resolve.
        /// </typeparam>
        /// <returns>
        /// The resolved data type information, if successful; otherwise <c>null</c> (<c>Nothing</c> in Visual Basic).
        /// </returns>
        public static OpcDataTypeInfo GetTypeInfo<T>() {
            return OpcData.GetTypeInfo(typeof(T));
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> instance uniquely identifying
        /// the data type with the specified <see cref="OpcEncoding"/>.
        /// <see langword="null"/> (<see langword="Nothing"/> in Visual Basic) is
        /// returned, if there is no registered type matching the specified encoding.
        /// </summary>
        /// <param name="encoding">
        /// An <see cref="OpcEncoding"/> which uniquely identifies the data type
        /// whose <see cref="OpcDataTypeInfo"/> instance is to be returned.
        /// </param>
        /// <returns>
        /// An <see cref="OpcDataTypeInfo"/> instance uniquely identifying
        /// the data type with the specified <see cref="OpcEncoding"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The specified encoding is <see langword="null"/> (<see langword="Nothing"/>
        /// in Visual Basic).
        /// </exception>
        public static OpcDataTypeInfo GetTypeInfo(OpcEncoding encoding) {
            // Lookups go through the default type system first, then the binary one, then the XML
            // one, and the first match wins.
            Guard.ThrowIfNullDeep(encoding, "encoding", false);
            var info = OpcDataTypeSystem.Default.GetType(encoding);
            if (info == null) {
                info = OpcDataTypeSystem.Binary.GetType(encoding);
            }
            if (info == null) {
                info = OpcDataTypeSystem.Xml.GetType(encoding);
            }
            return info;
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> instance uniquely identifying
        /// the data type with the specified <see cref="OpcNodeId"/>.
        /// <see langword="null"/> (<see langword="Nothing"/> in Visual Basic) is
        /// returned, if there is no registered type matching the specified type
        /// identifier.
        /// </summary>
        /// <param name="typeId">
        ///     An <see cref="OpcNodeId"/> which uniquely identifies the data type
        ///     whose <see cref="OpcDataTypeInfo"/> instance is to be returned.
        /// </param>
        /// <returns>
        ///     An <see cref="OpcDataTypeInfo"/> instance uniquely identifying the
        ///     data type with the specified <see cref="OpcNodeId"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///     The specified type identifier is <see langword="null"/>
        ///     (<see langword="Nothing"/> in Visual Basic).
        /// </exception>
        public static OpcDataTypeInfo GetTypeInfo(OpcNodeId typeId) {
            Guard.ThrowIfNullDeep(typeId, "typeId", false);
            var info = OpcDataTypeSystem.Default.GetType(typeId);
            if (info == null) {
                info = OpcDataTypeSystem.Binary.GetType(typeId);
            }
            if (info == null) {
                info = OpcDataTypeSystem.Xml.GetType(typeId);
            }
            return info;
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> instance uniquely identifying
        /// the specified native data <see cref="Type"/>. <see langword="null"/>
        /// (<see langword="Nothing"/> in Visual Basic) is returned, if there is no
        /// registered type matching the specified type.
        /// </summary>
        /// <param name="underlyingType">
        ///     A <see cref="Type"/> which uniquely identifies the data type
        ///     whose <see cref="OpcDataTypeInfo"/> instance is to be returned.
        /// </param>
        /// <returns>
        ///     An <see cref="OpcDataTypeInfo"/> instance uniquely identifies
        ///     the specified native data <see cref="Type"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///     The specified type is <c>null</c> (<c>Nothing</c> in Visual Basic).
        /// </exception>
        public static OpcDataTypeInfo GetTypeInfo(Type underlyingType) {
            Guard.ThrowIfNullDeep(underlyingType, "underlyingType", false);
            var info = (OpcDataTypeInfo)null;
            // A type's declared data type id takes priority over a lookup by the CLR type.
            var typeId = TypeHierarchy.GetDataTypeId(underlyingType);
            if (typeId != null) {
                info = OpcData.GetTypeInfo(typeId);
            }
            if (info == null) {
                info = OpcDataTypeSystem.Default.GetType(underlyingType);
                if (info == null) {
                    info = OpcDataTypeSystem.Binary.GetType(underlyingType);
                }
                if (info == null) {
                    info = OpcDataTypeSystem.Xml.GetType(underlyingType);
                }
            }
            return info;
        }

        /// <summary>
        /// Creates a new <see cref="OpcDataObject"/> with the specified data type
        /// information.
        /// </summary>
        /// <param name="dataType">
        /// The complex <see cref="OpcDataTypeInfo"/> to be used to create
        /// a new <see cref="OpcDataObject"/>.
        /// </param>
        /// <returns>
        /// A new <see cref="OpcDataObject"/> with the specified <see cref="OpcDataTypeInfo">data type</see>
        /// information.
        /// </returns>
        public static OpcDataObject New(OpcDataTypeInfo dataType) {
            Guard.ThrowIfNullDeep(dataType, "dataType", false);
            return new OpcDataObject(dataType);
        }

        /// <summary>
        /// Creates an new <see cref="OpcDataObject"/> array with the specified
        /// <see cref="OpcDataTypeInfo">data type</see> information and the
        /// specified number of elements.
        /// </summary>
        /// <param name="dataType">
        /// The complex <see cref="OpcDataTypeInfo"/> to be used to create
        /// the elements of the new array.
        /// </param>
        /// <param name="length">
        /// The number of elements the new array should contain.
        /// </param>
        /// <returns>
        /// A new <see cref="OpcDataObject"/> array with the specified
        /// <see cref="OpcDataTypeInfo">data type</see> information and the
        /// specified number of elements.
        /// </returns>
        public static OpcDataObject[] NewArray(OpcDataTypeInfo dataType, Int32 length) {
            Guard.ThrowIfNullDeep(dataType, "dataType", false);
            // A negative length makes the array allocation throw.
            var dataTypes = new OpcDataObject[length];
            for (var i = 0; i < length; i++) {
                dataTypes[i] = new OpcDataObject(dataType);
            }
            return dataTypes;
        }

        internal static Type GetWrapperType<T>() {
            return OpcData.ToWrapperType(typeof(T));
        }

        internal static Type ToWrapperType(Type type) {
            Guard.ThrowIfNullDeep(type, "type", false);
            if (type.IsByRef) {
                type = type.GetElementType();
            }
            var elementType = type;
            if (type.IsArray) {
                elementType = type.GetElementType();
            }
            // A type that is already a wrapper is returned unchanged. Types implementing
            // IEncodeable keep their element type and only get their array shape restored.
            if (!TypeHierarchy.IsGenericTypeOf(elementType, typeof(EncodeableWrapper<>))) {
                elementType = Nullable.GetUnderlyingType(elementType) ?? elementType;
                if (!TypeHierarchy.Implements(elementType, typeof(Opc.Ua.IEncodeable))) {
                    if (elementType.IsClass) {
                        elementType = typeof(EncodeableWrapper<>).MakeGenericType(new[] { elementType });
                    }
                    else {
                        // Value types are wrapped as nullable so that a wrapper can also hold
                        // null. For example, int[,] becomes EncodeableWrapper<int?>[,].
                        elementType = typeof(EncodeableWrapper<>).MakeGenericType(new[] { typeof(Nullable<>).MakeGenericType(new[] { elementType }) });
                    }
                }
                if (type.IsArray) {
                    var arrayRankCount = type.GetArrayRank();
                    if (arrayRankCount == 1) {
                        // The one-dimensional case uses MakeArrayType() and not MakeArrayType(1).
                        // The latter gives a multi-dimensional array type of rank 1 and not a
                        // vector type.
                        elementType = elementType.MakeArrayType();
                    }
                    else {
                        elementType = elementType.MakeArrayType(arrayRankCount);
                    }
                }
                type = elementType;
            }
            return type;
        }

        internal static Type GetUnwrappedType<T>() {
            return OpcData.ToUnwrappedType(typeof(T));
        }

        internal static Type ToUnwrappedType(Type type) {
            Guard.ThrowIfNullDeep(type, "type", false);
            // "Resolve the directly referenced element type, if it is passed by reference."
            if (type.IsByRef) {
                type = type.GetElementType();
            }
            // "If an array type is passed to this method, we want to know the
            //  element type used for the array."
            var elementType = type;
            if (type.IsArray) {
                elementType = type.GetElementType();
            }
            // The reverse of ToWrapperType. The wrapper's type argument is taken, an inner
            // Nullable is removed, and the array rank is restored. For example,
            // EncodeableWrapper<int?>[] becomes int[].
            if (TypeHierarchy.IsGenericTypeOf(elementType, typeof(EncodeableWrapper<>)) || TypeHierarchy.DerivesFromGeneric(elementType, typeof(EncodeableWrapper<>))) {
                // "Get the type argument of the wrapper type."
                elementType = elementType.GetGenericArguments()[0];
                // "If the underlying type is still nullable, we are just interested in the underlying,
                //  non-nullable type."
                if (TypeHierarchy.IsGenericTypeOf(elementType, typeof(Nullable<>))) {
                    elementType = elementType.GetGenericArguments()[0];
                }
                if (type.IsArray) {
                    var arrayRankCount = type.GetArrayRank();
                    if (arrayRankCount == 1) {
                        elementType = elementType.MakeArrayType();
                    }
                    else {
                        elementType = elementType.MakeArrayType(arrayRankCount);
                    }
                }
                type = elementType;
            }
            return type;
        }

        internal static OpcDataTypeInfo FindDataTypeInfo<T>() {
            return OpcData.FindDataTypeInfoById<T>(TypeHierarchy.GetDataTypeId(typeof(T)));
        }

        internal static OpcDataTypeInfo FindDataTypeInfoById<T>(OpcNodeId typeId) {
            return OpcData.FindOrCreateDataTypeInfo<T>(typeId, typeId.Namespace.GetName(TypeHierarchy.GetDescriptor(typeof(T))));
        }

        internal static OpcDataTypeInfo FindOrCreateDataTypeInfo<T>(OpcNodeId typeId, OpcName typeName) {
            var dataType = (OpcDataTypeInfo)null;
            if (typeId == null) {
                dataType = OpcData.GetTypeInfo(typeof(T));
            }
            else {
                // Information for the type id is preferred. If nothing is found, the type is
                // registered with no encodings and added to the binary type system only.
                dataType = OpcData.GetTypeInfo(typeId) ?? OpcData.GetTypeInfo(typeof(T));
            }
            if (dataType == null) {
                var dataTypeInfo = DataTypeInfo.Register<T>(typeId, typeName, Array.Empty<OpcEncoding>());
                dataType = OpcDataTypeSystem.GetBinaryInstance().AddType(dataTypeInfo);
            }
            return dataType;
        }

        #region nested: EncodeableWrapper

        internal class EncodeableWrapper<T0> : IValueHolder, Opc.Ua.IEncodeable, Opc.Ua.IComplexTypeInstance {
            private readonly Type _dataType;
            private Opc.Ua.ExpandedNodeId _typeId;
            private IOpcDataTypeInfo _dataTypeInfo;
            private Object _dataValue;
            private Opc.Ua.ServiceMessageContext _context;
            private OpcEncodingType _encoding;

            public EncodeableWrapper() {
                _dataType = TypeHierarchy.GetNonNullableType(typeof(T0));
            }

            Opc.Ua.ExpandedNodeId Opc.Ua.IEncodeable.BinaryEncodingId {
                get {
                    var dataTypeInfo = this.GetDataTypeInfo();
                    if (dataTypeInfo == null) {
                        return null;
                    }
                    return OpcEncoding.Binary(dataTypeInfo.Encodings)?.Id?.ToExpandedNodeId();
                }
            }

            public Object GetValue() {
                return _dataValue;
            }

            public void SetValue(Object value) {
                _dataValue = value;
            }

            public IOpcDataTypeInfo GetDataTypeInfo() {
                if (_dataTypeInfo == null) {
                    _dataTypeInfo = this.ResolveDataTypeInfo();
                }
                return _dataTypeInfo;
            }

            public Opc.Ua.ExpandedNodeId TypeId {
                get {
                    // A type id that was not set falls back to the resolved type information.
                    // Setting a type id clears the cached information so it is resolved again.
                    if ((object)_typeId == null) {
                        var typeInfo = this.GetDataTypeInfo();
                        if (typeInfo != null) {
                            return typeInfo.TypeId?.ToExpandedNodeId();
                        }
                    }
                    return _typeId;
                }
                set {
                    _typeId = value;
                    _dataTypeInfo = null;
                }
            }

            Opc.Ua.ExpandedNodeId Opc.Ua.IEncodeable.XmlEncodingId {
                get {
                    var dataTypeInfo = this.GetDataTypeInfo();
                    if (dataTypeInfo == null) {
                        return null;
                    }
                    return OpcEncoding.Xml(dataTypeInfo.Encodings)?.Id?.ToExpandedNodeId();
                }
            }

            protected Opc.Ua.ServiceMessageContext GetServiceContext() {
                return _context;
            }

            private void InitializeContext(Opc.Ua.ServiceMessageContext context) {
                _context = context;
            }

            protected OpcEncodingType GetEncodingType() {
                return _encoding;
            }

            private void InitializeEncoding(OpcEncodingType encoding) {
                _encoding = encoding;
            }

            /// <summary>
            /// The value is created if it is missing, and the deserialization callbacks run around
            /// the decode. A value that is not OpcData receives its field values copied from the
            /// dynamic store afterwards.
            /// </summary>
            public void Decode(Opc.Ua.IDecoder decoder) {
                this.InitializeContext(decoder.Context);
                this.InitializeEncoding(DecoderExtensions.GetEncodingType(decoder));

                var dataValue = this.GetValue();
                var dataStore = (IOpcDataStore)null;
                var dataTypeInfo = this.GetDataTypeInfo() as DataTypeInfo;
                try {
                    var data = dataValue as OpcData;
                    if (data != null) {
                        dataStore = data.DataStore;
                    }
                    if (dataStore == null) {
                        dataStore = this.CreateDataStore();
                    }
                    // A new value is created only when a store exists, that is, when type
                    // information was resolved.
                    if (dataValue == null && dataStore != null) {
                        dataValue = this.CreateValue(dataStore);
                    }
                    dataTypeInfo?.InvokeOnDeserializing(dataValue);
                    if (dataValue is Opc.Ua.IEncodeable encodeableValue) {
                        encodeableValue.Decode(decoder);
                    }
                    else if (dataStore is Opc.Ua.IEncodeable encodeableStore) {
                        encodeableStore.Decode(decoder);
                    }
                    // "Values which are not managed by their own data store receive
                    //  the decoded field values from the dynamic data store."
                    if (dataValue != null && !(dataValue is Opc.Ua.IEncodeable) && !(dataValue is OpcData)) {
                        if (dataStore is OpcData.DynamicDataStore dynamicStore) {
                            dynamicStore.WriteToInstance(dataValue);
                        }
                    }
                    this.SetValue(dataValue);
                    dataTypeInfo?.InvokeOnDeserialized(dataValue);
                } catch (Exception exception) {
                    var typeId = this.GetDataTypeInfo()?.TypeId;
                    var nodeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>((IOpcContainer<Opc.Ua.NodeId>)typeId)?.Content;
                    var expandedTypeId = this.TypeId;
                    if ((object)expandedTypeId == null) {
                        expandedTypeId = typeId?.ToExpandedNodeId();
                    }
                    Opc.Ua.EncodingProcessorExtensions.Fail(decoder, null, null, null, nodeId, expandedTypeId, _dataType, dataValue, null, exception);
                    throw;
                } finally {
                    this.InitializeContext(null);
                }
            }

            /// <summary>
            /// The order mirrors Decode. Field values are copied from a plain value into the
            /// dynamic store before the store encodes them.
            /// </summary>
            public void Encode(Opc.Ua.IEncoder encoder) {
                this.InitializeContext(encoder.Context);
                this.InitializeEncoding(EncoderExtensions.GetEncodingType(encoder));

                var dataValue = this.GetValue();
                var dataStore = (IOpcDataStore)null;
                var dataTypeInfo = this.GetDataTypeInfo() as DataTypeInfo;
                try {
                    var data = dataValue as OpcData;
                    if (data != null) {
                        dataStore = data.DataStore;
                    }
                    if (dataStore == null) {
                        dataStore = this.CreateDataStore();
                    }
                    if (dataValue == null) {
                        dataValue = this.CreateValue(dataStore);
                    }
                    dataTypeInfo?.InvokeOnSerializing(dataValue);
                    // "Values which are not managed by their own data store provide
                    //  the field values to encode to the dynamic data store."
                    if (dataValue != null && !(dataValue is OpcData)) {
                        if (dataStore is OpcData.DynamicDataStore dynamicStore) {
                            dynamicStore.ReadFromInstance(dataValue);
                        }
                    }
                    if (dataValue is Opc.Ua.IEncodeable encodeableValue) {
                        encodeableValue.Encode(encoder);
                    }
                    else if (dataStore is Opc.Ua.IEncodeable encodeableStore) {
                        encodeableStore.Encode(encoder);
                    }
                    this.SetValue(dataValue);
                    dataTypeInfo?.InvokeOnSerialized(dataValue);
                } catch (Exception exception) {
                    var typeId = this.GetDataTypeInfo()?.TypeId;
                    var nodeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>((IOpcContainer<Opc.Ua.NodeId>)typeId)?.Content;
                    var expandedTypeId = this.TypeId;
                    if ((object)expandedTypeId == null) {
                        expandedTypeId = typeId?.ToExpandedNodeId();
                    }
                    Opc.Ua.EncodingProcessorExtensions.Fail(encoder, null, null, null, nodeId, expandedTypeId, _dataType, dataValue, null, exception);
                    throw;
                } finally {
                    this.InitializeContext(null);
                }
            }

            /// <summary>
            /// Only two OpcData values whose stores are both encodeable can compare as equal. Every
            /// other pair is treated as unequal.
            /// </summary>
            public Boolean IsEqual(Opc.Ua.IEncodeable encodeable) {
                var instanceA = this.GetValue() as OpcData;
                var instanceB = (encodeable as IValueHolder)?.GetValue() as OpcData;
                if (instanceA != null && instanceB != null) {
                    var instanceAStore = instanceA.DataStore as Opc.Ua.IEncodeable;
                    var instanceBStore = instanceB.DataStore as Opc.Ua.IEncodeable;
                    if (instanceAStore != null && instanceBStore != null) {
                        return instanceAStore.IsEqual(instanceBStore);
                    }
                }
                return false;
            }

            /// <summary>
            /// Only OpcData values are copied through DeepCopy. Other values are shared between the
            /// original and the copy.
            /// </summary>
            public virtual Object MemberwiseClone() {
                var dataValue = this.GetValue();
                if (dataValue == null) {
                    return new OpcData.EncodeableWrapper<T0>();
                }
                if (dataValue is OpcData data) {
                    var copy = new OpcData.EncodeableWrapper<T0>();
                    copy.SetValue(data.DeepCopy());
                    return copy;
                }
                var clone = new OpcData.EncodeableWrapper<T0>();
                clone.SetValue(dataValue);
                return clone;
            }

            /// <summary>
            /// The type information comes first from the value's own dynamic store. Otherwise it
            /// comes from the context resolver using the explicit type id, then from the generic
            /// parameter. A value of a subtype of the generic parameter uses its own hierarchy type
            /// information.
            /// </summary>
            protected virtual IOpcDataTypeInfo ResolveDataTypeInfo() {
                var resolvedType = (IOpcDataTypeInfo)null;
                var dataValue = this.GetValue() as OpcData;
                if (dataValue != null) {
                    if (dataValue.DataStore is OpcData.DynamicDataStore dynamicStore) {
                        resolvedType = dynamicStore.GetTypeInfo2();
                    }
                }
                if (resolvedType == null) {
                    var context = this.GetServiceContext();
                    if (context != null && (object)_typeId != null) {
                        var resolveTypeData = context.ResolveTypeDataExpanded;
                        if (resolveTypeData != null) {
                            resolvedType = resolveTypeData(_typeId) as IOpcDataTypeInfo;
                        }
                    }
                    // "If the resolved data type just matches the generic type parameter,
                    //  lookup the data type of the generic type parameter."
                    if (resolvedType == null || resolvedType.UnderlyingType == _dataType) {
                        resolvedType = DataTypeInfo.GetByteSize<T0>();
                    }
                    // "Resolve the instance type itself if it is derived from the
                    //  generic type parameter."
                    var valueType = this.GetValue()?.GetType();
                    if (resolvedType == null || (valueType != null && valueType.IsSubclassOf(_dataType))) {
                        resolvedType = DataTypeInfo.GetOrCreateHierarchyTypeInfo(valueType);
                    }
                }
                return resolvedType;
            }

            /// <summary>
            /// An instance of the generic type is created when the target id or encoding belongs to
            /// the resolved type. Otherwise the type registered for that id is used, and the last
            /// fallback is an untyped OpcDataObject.
            /// </summary>
            private Object CreateValue(IOpcDataStore dataStore) {
                var resolvedType = this.GetDataTypeInfo();
                var resolvedValue = (Object)null;
                if (_dataType != typeof(OpcDataObject)) {
                    // "Create an instance of the underlying type uniquely
                    //  identified by the target node id."
                    var resolveTypeId = resolvedType.TypeId;
                    var overrideTypeId = _typeId;
                    // A type id set explicitly on the wrapper overrides the one from the type
                    // information.
                    if (resolveTypeId == null || (object)overrideTypeId != null) {
                        resolveTypeId = (OpcNodeId)overrideTypeId;
                    }
                    // "Check if we can resolve the desired type encoding."
                    var encoding = this.GetEncodingType();
                    var resolveEncoding = EncodingSelector.Select<OpcEncoding>(OpcEncoding.Of(encoding, resolvedType.Encodings));
                    // "If we are unable to resolve the desired encoding, create
                    //  a new encoding using the desired encoding type."
                    if (resolveEncoding == null) {
                        // If the type has no encoding of the current kind, one is built from the
                        // target id and the current encoding type so the lookup can still go
                        // ahead.
                        resolveEncoding = new OpcEncoding(resolveTypeId, encoding);
                    }
                    if (resolvedType.TypeId == resolveTypeId || resolvedType.Encodings.Contains(resolveEncoding)) {
                        resolvedValue = OpcData.CreateInstance(_dataType, dataStore);
                    }
                    else {
                        resolvedValue = OpcData.CreateFromTypeId(resolveTypeId, resolveEncoding, dataStore);
                    }
                }
                // "Fallback, create a new generic data object based on the data store."
                if (resolvedValue == null) {
                    resolvedValue = new OpcDataObject(dataStore);
                }
                return resolvedValue;
            }

            private IOpcDataStore CreateDataStore() {
                var resolvedType = this.GetDataTypeInfo();
                if (resolvedType == null) {
                    return null;
                }
                return new OpcData.DynamicDataStore(resolvedType);
            }
        }

        #endregion

        #region nested: DynamicDataStore

        /// <summary>
        /// Holds one field slot per field of the type information, in declaration order. Field
        /// order is the wire order and is used to resolve lengths and switches.
        /// </summary>
        internal sealed class DynamicDataStore : DynamicObject, IOpcContainer<Opc.Ua.IEncodeable>, IOpcContainer, IOpcDataStore, Opc.Ua.IEncodeable {
            private readonly OpcData.DataField[] _fields;
            private readonly IOpcDataTypeInfo _typeInfo;

            public DynamicDataStore(IOpcDataTypeInfo typeInfo) {
                // Field indexes are fixed at construction. Length and switch lookups search
                // backward from them.
                Guard.ThrowIfNullDeep(typeInfo, "type", false);
                _typeInfo = typeInfo;
                var fields = typeInfo.GetFields();
                _fields = new OpcData.DataField[fields.Length];
                for (var i = 0; i < fields.Length; i++) {
                    _fields[i] = new OpcData.DataField(fields[i], i);
                }
            }

            Opc.Ua.IEncodeable IOpcContainer<Opc.Ua.IEncodeable>.Content => this;

            Object IOpcContainer.Content => this;

            Opc.Ua.ExpandedNodeId Opc.Ua.IEncodeable.BinaryEncodingId => OpcEncoding.Binary(this.GetTypeInfo2().Encodings)?.Id?.ToExpandedNodeId();

            Opc.Ua.ExpandedNodeId Opc.Ua.IEncodeable.TypeId => this.GetTypeInfo2().TypeId?.ToExpandedNodeId();

            Opc.Ua.ExpandedNodeId Opc.Ua.IEncodeable.XmlEncodingId => OpcEncoding.Xml(this.GetTypeInfo2().Encodings)?.Id?.ToExpandedNodeId();

            public IOpcDataTypeInfo GetTypeInfo2() {
                return _typeInfo;
            }

            public void ReadFromInstance(Object instance) {
                Guard.ThrowIfNullDeep(instance, "instance", false);
                var instanceType = instance?.GetType();
                var dataType = this.GetTypeInfo2().UnderlyingType;
                // Fields are copied only when the instance is of the store's underlying type or a
                // subtype. Otherwise the call does nothing.
                if (instanceType != null && dataType.IsAssignableFrom(instanceType)) {
                    for (var i = 0; i < _fields.Length; i++) {
                        _fields[i].ReadValue(instance);
                    }
                }
            }

            public void WriteToInstance(Object instance) {
                Guard.ThrowIfNullDeep(instance, "instance", false);
                var instanceType = instance?.GetType();
                var dataType = this.GetTypeInfo2().UnderlyingType;
                if (instanceType != null && dataType.IsAssignableFrom(instanceType)) {
                    for (var i = 0; i < _fields.Length; i++) {
                        _fields[i].AssignValueTo(instance);
                    }
                }
            }

            /// <summary>
            /// Lengths and switches are recomputed from the current mask and from earlier fields.
            /// This keeps array lengths and enabled flags in step after values change outside
            /// encoding.
            /// </summary>
            public void UpdateFieldLengths() {
                var mask = this.CollectMask(out var start).GetValueOrDefault();
                for (var i = start; i < _fields.Length; i++) {
                    _fields[i].UpdateFromFieldsUpTo(_fields, mask, i);
                }
            }

            /// <summary>
            /// Gets the value of the first field it finds that matches the specified name.
            /// </summary>
            /// <typeparam name="T">The explicit type of the field to get the value of.</typeparam>
            /// <param name="name">The name of the field to get its value.</param>
            /// <returns>
            /// <see langword="default"/>T if the field cannot be found or the field is
            /// not defined to have a value of type T; otherwise, the value of the first
            /// field it finds that matches the specified name.
            /// </returns>
            public T Get<T>([CallerMemberName] String name = "") {
                if (this.TryGetField(name, out var field)) {
                    var value = field.GetValue();
                    if (value is T typedValue) {
                        return typedValue;
                    }
                }
                return default(T);
            }

            /// <summary>
            /// Provides all the field names defined in the underlying type of the
            /// <see cref="DynamicDataStore"/> instance.
            /// </summary>
            /// <returns>
            /// All the field names defined in the underlying type of the <see cref="DynamicDataStore"/>
            /// instance.
            /// </returns>
            public override IEnumerable<String> GetDynamicMemberNames() {
                return this.GetTypeInfo2().GetFields().Select(x => x.Name);
            }

            /// <summary>
            /// Stores are equal when they have the same number of fields and each field matches the
            /// other store's field of the same name. Encodeable values compare with IsEqual, and
            /// other values with Object.Equals. If only one side is encodeable, the stores are
            /// unequal.
            /// </summary>
            Boolean Opc.Ua.IEncodeable.IsEqual(Opc.Ua.IEncodeable encodeable) {
                var instance = encodeable as OpcData.DynamicDataStore;
                if (instance != null) {
                    if (_fields.Length != instance._fields.Length) {
                        return false;
                    }
                    // "Compare the fields of the current and the target instance. If at
                    //  least one comparison does not succeed the instances do not match."
                    foreach (var field in _fields) {
                        var fieldEqualityResult = false;
                        if (instance.TryGetField(field.GetFieldName(), out var other)) {
                            var fieldValueAsEncodeable = field.GetValue() as Opc.Ua.IEncodeable;
                            var otherValueAsEncodeable = other.GetValue() as Opc.Ua.IEncodeable;
                            if (fieldValueAsEncodeable == null && otherValueAsEncodeable == null) {
                                fieldEqualityResult = Object.Equals(field.GetValue(), other.GetValue());
                            }
                            else if (fieldValueAsEncodeable != null && otherValueAsEncodeable != null) {
                                fieldEqualityResult = fieldValueAsEncodeable.IsEqual(otherValueAsEncodeable);
                            }
                        }
                        if (!fieldEqualityResult) {
                            return false;
                        }
                    }
                    return true;
                }
                return this.Equals((Object)encodeable);
            }

            /// <summary>
            /// Sets the value of the first field it finds that matches the specified name.
            /// </summary>
            /// <typeparam name="T">The explicit type of the field to set the value of.</typeparam>
            /// <param name="name">The name of the field to set its value.</param>
            /// <param name="value">The value to set to the first field which matches the specified name.</param>
            public void Set<T>([CallerMemberName] String name = "", T value = default(T)) {
                if (this.TryGetField(name, out var field)) {
                    field.SetValue(value);
                }
            }

            public IEnumerable<T> SelectFields<T>(Func<OpcData.DataField, T> selector) {
                for (var i = 0; i < _fields.Length; i++) {
                    yield return selector(_fields[i]);
                }
            }

            public Boolean TryGetField(String name, out OpcData.DataField field) {
                return this.TryGetFieldCase(name, false, out field);
            }

            public Boolean TryGetFieldCase(String name, Boolean ignoreCase, out OpcData.DataField field) {
                field = OpcData.DataField.FindField(_fields, name, ignoreCase);
                return field != null;
            }

            #region Dynamic Types

            /// <summary>
            /// Resolves the value of the field defined by the specified member-getter-binder.
            /// </summary>
            /// <param name="binder">The binder which names the field.</param>
            /// <param name="result">
            /// When this method returns, contains the value of the field.
            /// </param>
            /// <exception cref="MissingMemberException">
            /// 	The field specified by <paramref name="binder" /> could not be found.
            /// </exception>
            /// <returns>
            /// <see langword="true"/> if retrieving the value of the field succeeded.
            /// </returns>
            public override Boolean TryGetMember(GetMemberBinder binder, out Object result) {
                // A missing member throws instead of returning false, so dynamic access to an
                // unknown field fails with the type name in the message.
                if (this.TryGetFieldCase(binder.Name, binder.IgnoreCase, out var field)) {
                    result = field.GetValue();
                    return true;
                }
                throw new MissingMemberException(String.Format("The member '{0}' is not a member of '{1}'.", binder.Name, this.GetTypeInfo2().Name));
            }

            /// <summary>
            /// Sets the value of the first field it finds that matches the name of the
            /// <see cref="SetMemberBinder"/> instance to the provided value.
            /// </summary>
            /// <param name="binder">The binder which names the field.</param>
            /// <param name="value">The value to set to the field.</param>
            /// <returns>
            /// <see langword="true"/> if setting the value was successful.
            /// </returns>
            /// <exception cref="MissingMemberException">
            /// 	The field specified by <paramref name="binder" /> could not be found.
            /// </exception>
            public override Boolean TrySetMember(SetMemberBinder binder, Object value) {
                if (this.TryGetFieldCase(binder.Name, binder.IgnoreCase, out var field)) {
                    field.SetValue(value);
                    return true;
                }
                throw new MissingMemberException(String.Format("The member '{0}' is not a member of '{1}'.", binder.Name, this.GetTypeInfo2().Name));
            }

            #endregion

            /// <summary>
            /// The namespace is taken from the encoding matching the current processor. If that is
            /// missing, the type id's namespace is used, and then the CLR namespace of the
            /// underlying type.
            /// </summary>
            private String GetEncodingNamespace(Opc.Ua.IEncodingProcessor encodingProcessor) {
                // "Resolve the adequate namespace for either binary- or xml-based
                //  encoding type of the current encoding process."
                var dataTypeInfo = this.GetTypeInfo2();
                var namespaceEncoding = EncodingSelector.Select<OpcEncoding>(OpcEncoding.Of((OpcEncodingType)encodingProcessor.EncodingType, dataTypeInfo.Encodings))?.Namespace?.Value;
                if (namespaceEncoding == null) {
                    // "Fall back to the type identifier namespace."
                    var namespaceNode = dataTypeInfo.TypeId?.Namespace?.Value;
                    if (namespaceNode == null) {
                        // "Fall back to the managed data type namespace."
                        return dataTypeInfo.UnderlyingType?.Namespace;
                    }
                    return namespaceNode;
                }
                return namespaceEncoding;
            }

            /// <summary>
            /// The namespace is pushed around the field decoding and always popped in finally, so a
            /// failing field does not leave the decoder's namespace stack unbalanced.
            /// </summary>
            void Opc.Ua.IEncodeable.Decode(Opc.Ua.IDecoder decoder) {
                Guard.ThrowIfNullDeep(decoder, "decoder", false);
                var dataNamespace = this.GetEncodingNamespace(decoder);
                decoder.PushNamespace(dataNamespace);
                try {
                    this.DecodeFields(decoder);
                } finally {
                    decoder.PopNamespace();
                }
            }

            private static void ReadSequencedMask(Opc.Ua.IDecoder decoder, Int64 bitCount, List<OpcData.DataField> sequencedFields) {
                var chunkSize = 0;
                var collectionMask = default(Bit[]);
                var collectionIndex = 0;
                // The bit count is rounded up to whole bytes, but never below the 4 bytes that
                // WriteSequencedMask writes. For example, 13 sequenced bits need 4 bytes.
                var byteCount = Math.Max(sizeof(UInt32), (Int32)Math.Ceiling(bitCount / 8d));
                var remaining = byteCount;
                for (var i = 0; i < byteCount; i++) {
                    var chunk = 0UL;
                    chunkSize = 0;
                    // The largest chunk whose size divides the remaining byte count is read. For
                    // example, 6 remaining bytes are not a multiple of 8 or 4, so a UInt16 is read
                    // first.
                    if (remaining % 8 == 0) {
                        chunk = decoder.ReadUInt64(String.Empty);
                        chunkSize = 8;
                    }
                    else if (remaining % 4 == 0) {
                        chunk = decoder.ReadUInt32(String.Empty);
                        chunkSize = 4;
                    }
                    else if (remaining % 2 == 0) {
                        chunk = decoder.ReadUInt16(String.Empty);
                        chunkSize = 2;
                    }
                    else {
                        chunk = decoder.ReadByte(String.Empty);
                        chunkSize = 1;
                    }
                    remaining -= chunkSize;
                    i += chunkSize;
                    // "Assign each single bit of the chunk to the sequenced fields."
                    for (var j = 0; j < chunkSize * 8; j++) {
                        // Bits are taken from the least significant end, so bit j of the chunk
                        // goes to the j-th sequenced field or array slot in declaration order.
                        var flag = 1UL << j;
                        var masked = (Bit)((chunk & flag) == flag);
                        var currentField = sequencedFields[0];
                        if (currentField.IsBit()) {
                            currentField.SetValue(masked);
                            sequencedFields.RemoveAt(0);
                        }
                        else if (currentField.IsBitArray()) {
                            if (collectionMask == null) {
                                collectionMask = new Bit[currentField.GetLength()];
                            }
                            collectionMask[collectionIndex] = masked;
                            if (++collectionIndex == collectionMask.Length) {
                                currentField.SetValue(collectionMask);
                                collectionMask = null;
                                collectionIndex = 0;
                                sequencedFields.RemoveAt(0);
                            }
                        }
                        // Reading stops as soon as every collected field has its value. Padding
                        // bits at the end of the last chunk are therefore never assigned.
                        if (sequencedFields.Count == 0) {
                            break;
                        }
                    }
                    if (sequencedFields.Count == 0) {
                        break;
                    }
                }
            }

            /// <summary>
            /// In binary decoding, consecutive bit and bit-array fields are only collected here and
            /// not read one by one. The packed mask is read once the first non-bit field ends the
            /// run. The running bit count is returned so the caller knows whether a run is still
            /// open.
            /// </summary>
            private static Int64 CollectSequencedField(Opc.Ua.IDecoder decoder, OpcData.DataField field, Int64 sequencedBits, List<OpcData.DataField> sequencedFields) {
                if (field.IsBit()) {
                    sequencedFields.Add(field);
                    sequencedBits++;
                }
                else if (field.IsBitArray()) {
                    sequencedFields.Add(field);
                    sequencedBits += field.GetLength();
                }
                else if (sequencedBits > 0L) {
                    // "A non-bit field ends the sequence, so the bits collected
                    //  so far are read first."
                    OpcData.DynamicDataStore.ReadSequencedMask(decoder, sequencedBits, sequencedFields);
                    // The count is reset only after the mask is read, so a later run of bits
                    // starts a new mask.
                    sequencedBits = 0L;
                }
                return sequencedBits;
            }

            /// <summary>
            /// The bytes between the current position and the target offset are read as a byte
            /// array and discarded. A target behind the current position gives a negative length.
            /// </summary>
            private static void SkipToOffset(Opc.Ua.IDecoder decoder, OpcData.DataField field, Int32 offset) {
                var position = DecoderExtensions.GetPosition(decoder);
                var length = offset - position;
                DecoderExtensions.ReadArray(decoder, field.GetFieldName(), typeof(Byte), typeof(Byte), (Int64)length);
            }

            /// <summary>
            /// The encoding mask is read before any field, and how it is found depends on the mask
            /// kind of the type. With Sequential, the first active field holds the whole mask. With
            /// Explicit, all bit and bit-array fields are filled from the mask bits. With Auto, the
            /// mask exists only if some field declares a switch bit.
            /// </summary>
            private Int64 ReadMask(Opc.Ua.IDecoder decoder, out Int32 start) {
                start = 0;
                var maskData = 0L;
                var maskKind = this.GetTypeInfo2().EncodingMask?.Kind;
                var maskField = default(OpcData.DataField);
                var maskedFields = new List<OpcData.DataField>();
                var containsMask = false;
                if (maskKind == OpcEncodingMaskKind.Sequential) {
                    var field = _fields.FirstOrDefault(x => x.IsActive());
                    if (field != null) {
                        maskField = field;
                        containsMask = true;
                        // The mask field has already been consumed, so field decoding starts at
                        // index 1.
                        start = 1;
                    }
                }
                else if (maskKind == OpcEncodingMaskKind.Explicit) {
                    maskedFields.AddRange(_fields.Where(x => x.IsBit() || x.IsBitArray()));
                    // With Explicit masks, field decoding starts after the masked fields. This
                    // assumes they are the first fields of the type, in the same order the
                    // encoder's CollectMask walks them.
                    start = maskedFields.Count;
                    containsMask = start != 0;
                }
                else if (maskKind == OpcEncodingMaskKind.Auto) {
                    containsMask = _fields.Any(x => x.GetSwitchIndex() != -1);
                }
                if (containsMask) {
                    var maskSize = 0;
                    var dataTypeInfo = this.GetTypeInfo2() as DataTypeInfo;
                    if (dataTypeInfo != null) {
                        maskSize = dataTypeInfo.GetByteSize();
                    }
                    else {
                        maskSize = this.GetTypeInfo2().EncodingMask.Size;
                    }
                    // A size of -1 means no size was given, and the mask is then read as a 32-bit
                    // value.
                    if (maskSize == -1) {
                        maskSize = sizeof(Int32);
                    }
                    if (maskSize == sizeof(Byte)) {
                        maskData = decoder.ReadByte("EncodingMask");
                    }
                    else if (maskSize == sizeof(Int16)) {
                        maskData = maskField?.GetEncodedType() == typeof(Int16) ? decoder.ReadInt16("EncodingMask") : decoder.ReadUInt16("EncodingMask");
                    }
                    else if (maskSize <= sizeof(Int32)) {
                        maskData = maskField?.GetEncodedType() == typeof(Int32) ? decoder.ReadInt32("EncodingMask") : decoder.ReadUInt32("EncodingMask");
                    }
                    else if (maskSize <= sizeof(Int64)) {
                        maskData = decoder.ReadInt64("EncodingMask");
                    }
                    if (maskField != null) {
                        var maskValueType = maskField.GetEncodedType();
                        // The raw mask is converted to the field's encoded type so the field keeps
                        // its declared integer width.
                        maskField.SetValue(Convert.ChangeType(maskData, maskValueType));
                    }
                    else if (maskedFields.Count != 0) {
                        var maskIndex = 0;
                        for (var i = 0; i < maskedFields.Count; i++) {
                            var maskedField = maskedFields[i];
                            if (maskedField.IsBit()) {
                                // Mask bits are assigned from bit 0 upward in field order. For
                                // example, Bit, Bit[2], Bit take bits 0, 1–2 and 3.
                                var maskedBit = 1 << maskIndex++;
                                var maskedValue = (Bit)((maskData & maskedBit) == maskedBit);
                                maskedField.SetValue(maskedValue);
                            }
                            else if (maskedField.IsBitArray()) {
                                // The decoded bits are written into the array the field already
                                // holds. The field's own array must therefore exist with its
                                // declared length beforehand.
                                var maskedValues = maskedField.GetBitArrayValue();
                                for (var j = 0; j < maskedField.GetLength(); j++) {
                                    var maskedBit = 1 << maskIndex++;
                                    var maskedValue = (Bit)((maskData & maskedBit) == maskedBit);
                                    maskedValues[j] = maskedValue;
                                }
                            }
                        }
                    }
                }
                return maskData;
            }

            private void DecodeFields(Opc.Ua.IDecoder decoder) {
                var isBinary = DecoderExtensions.IsBinary(decoder);
                var position = DecoderExtensions.GetPosition(decoder);
                var sequencedBits = 0L;
                var sequencedFields = new List<OpcData.DataField>(_fields.Length);
                var mask = this.ReadMask(decoder, out var start);
                for (var i = start; i < _fields.Length; i++) {
                    var field = _fields[i];
                    try {
                        if (isBinary) {
                            sequencedBits = OpcData.DynamicDataStore.CollectSequencedField(decoder, field, sequencedBits, sequencedFields);
                            // A positive run count means the field was a bit field and has been
                            // collected. It is skipped here, and its value arrives when the mask
                            // is read.
                            if (sequencedBits > 0L) {
                                continue;
                            }
                        }
                        // The first field has no earlier field to take a length or switch from, so
                        // for index 0 the update is only done to apply a mask switch bit.
                        if (i > 0 || field.GetSwitchIndex() != -1) {
                            field.UpdateFromFieldsUpTo(_fields, mask, i);
                        }
                        if (field.IsEnabled()) {
                            // A field with a bit index is placed at a fixed byte offset from the
                            // start of the structure. The bytes up to that offset are consumed
                            // before its value is decoded.
                            if (isBinary && position != -1 && field.GetBitIndex() != -1) {
                                OpcData.DynamicDataStore.SkipToOffset(decoder, field, position + field.GetBitIndex());
                            }
                            this.DecodeField(decoder, field);
                        }
                    } catch (Exception exception) {
                        // The failing field's name and encoded type are reported through the
                        // decoder before the exception is rethrown unchanged.
                        Opc.Ua.EncodingProcessorExtensions.Fail(decoder, field.GetFieldName(), field.GetEncodedType(), null, null, null, null, null, null, exception);
                        throw;
                    }
                }
                if (isBinary && sequencedBits > 0L) {
                    OpcData.DynamicDataStore.ReadSequencedMask(decoder, sequencedBits, sequencedFields);
                }
            }

            private void DecodeField(Opc.Ua.IDecoder decoder, OpcData.DataField field) {
                field.ApplyEncodingContext(decoder);
                var dataLength = field.GetLength();
                var declaredType = field.GetDeclaredType();
                var encodedType = field.GetEncodedType();
                // A length of -1 marks a scalar field. Any other length reads a fixed number of
                // elements, with nullable element types stripped first.
                if (dataLength == -1L) {
                    field.SetValue(DecoderExtensions.ReadValue(decoder, field.GetFieldName(), encodedType));
                    return;
                }
                declaredType = TypeHierarchy.GetNonNullableType(declaredType);
                encodedType = TypeHierarchy.GetNonNullableType(encodedType);
                field.SetValue(DecoderExtensions.ReadArray(decoder, field.GetFieldName(), encodedType, declaredType, dataLength));
            }

            void Opc.Ua.IEncodeable.Encode(Opc.Ua.IEncoder encoder) {
                Guard.ThrowIfNullDeep(encoder, "encoder", false);
                var dataNamespace = this.GetEncodingNamespace(encoder);
                encoder.PushNamespace(dataNamespace);
                try {
                    this.EncodeFields(encoder);
                } finally {
                    encoder.PopNamespace();
                }
            }

            private static void WriteSequencedMask(Opc.Ua.IEncoder encoder, List<Bit> sequencedBits) {
                // The mask takes at least the 32 bits ReadSequencedMask reads, and longer runs
                // whole bytes.
                if (sequencedBits.Count < 32) {
                    sequencedBits.AddRange(Enumerable.Repeat(Bit.Low, 32 - sequencedBits.Count));
                }
                else if (sequencedBits.Count % 8 != 0) {
                    sequencedBits.AddRange(Enumerable.Repeat(Bit.Low, 8 - sequencedBits.Count % 8));
                }
                // Each byte holds eight bits from its least significant bit up, in field order.
                for (var j = 0; j < sequencedBits.Count / 8; j++) {
                    var maskValue = (Byte)0;
                    for (var k = 0; k < 8; k++) {
                        if ((Boolean)sequencedBits[j * 8 + k]) {
                            maskValue |= (Byte)(1 << k);
                        }
                    }
                    encoder.WriteByte("EncodingMask", maskValue);
                }
                // The list is cleared after writing. The caller then sees a count of zero and goes
                // on to encode the non-bit field that ended the run.
                sequencedBits.Clear();
            }

            /// <summary>
            /// Bit and bit-array values are only buffered here. A non-bit field flushes the
            /// buffered run as one mask before the field itself is written by the caller.
            /// </summary>
            private static void CollectSequencedBits(Opc.Ua.IEncoder encoder, OpcData.DataField field, List<Bit> sequencedBits) {
                if (field.IsBit()) {
                    sequencedBits.Add(field.GetBitValue());
                    return;
                }
                if (field.IsBitArray()) {
                    sequencedBits.AddRange(field.GetBitArrayValue());
                    return;
                }
                // "A non-bit field ends the sequence, so the bits collected
                //  so far are written first."
                if (sequencedBits.Count > 0) {
                    OpcData.DynamicDataStore.WriteSequencedMask(encoder, sequencedBits);
                }
            }

            private static void WritePadding(Opc.Ua.IEncoder encoder, OpcData.DataField field, Int32 offset) {
                var position = EncoderExtensions.GetPosition(encoder);
                // The padding length is the target offset minus the current position. For example,
                // an offset of 12 at position 9 writes three zero bytes.
                var padding = new Byte[offset - position];
                encoder.WriteByteArray(field.GetFieldName(), padding);
            }

            private Int64? CollectMask() {
                return this.CollectMask(out var start);
            }

            /// <summary>
            /// This mirrors ReadMask so that writer and reader agree on the mask layout. It returns
            /// null when the type carries no mask, which makes WriteMask write nothing.
            /// </summary>
            private Int64? CollectMask(out Int32 start) {
                start = 0;
                var maskData = 0L;
                var containsMask = false;
                var maskKind = this.GetTypeInfo2().EncodingMask?.Kind;
                if (maskKind == OpcEncodingMaskKind.Sequential) {
                    var field = _fields.FirstOrDefault(x => x.IsActive());
                    if (field != null) {
                        maskData = field.GetLongValue();
                        containsMask = true;
                        start = 1;
                    }
                }
                else if (maskKind == OpcEncodingMaskKind.Explicit) {
                    var maskIndex = 0;
                    for (var i = 0; i < _fields.Length; i++) {
                        var field = _fields[i];
                        // Explicit mask bits come only from the leading flagged fields. The first
                        // unflagged field ends the mask, and its index becomes the start of normal
                        // field encoding.
                        if (!field.IsFlagged()) {
                            break;
                        }
                        if (field.IsBit()) {
                            if ((Boolean)field.GetBitValue()) {
                                // For example, Bit values high, low, high give the mask 0b101 = 5.
                                maskData |= 1L << maskIndex;
                            }
                            maskIndex++;
                            containsMask = true;
                        }
                        else if (field.IsBitArray()) {
                            foreach (var maskBit in field.GetBitArrayValue()) {
                                if ((Boolean)maskBit) {
                                    maskData |= 1L << maskIndex;
                                }
                                maskIndex++;
                                containsMask = true;
                            }
                        }
                        start++;
                    }
                }
                else if (maskKind == OpcEncodingMaskKind.Auto) {
                    // With Auto masks, each optional field that has a switch bit sets that bit
                    // only when it holds a value. An empty optional field leaves its bit at zero,
                    // so the reader disables the field.
                    for (var i = 0; i < _fields.Length; i++) {
                        var field = _fields[i];
                        if (field.IsOptional()) {
                            var switchIndex = field.GetSwitchIndex();
                            if (switchIndex != -1) {
                                if (field.HasValue()) {
                                    maskData |= 1L << switchIndex;
                                }
                                containsMask = true;
                            }
                        }
                    }
                }
                // A null result, rather than zero, tells the caller that no mask field should be
                // written at all.
                return containsMask
                    ? maskData
                    : (Int64?)null;
            }

            private Int64 WriteMask(Opc.Ua.IEncoder encoder, out Int32 start) {
                var maskData = this.CollectMask(out start);
                if (maskData.HasValue) {
                    var maskSize = 0;
                    var dataTypeInfo = this.GetTypeInfo2() as DataTypeInfo;
                    if (dataTypeInfo != null) {
                        maskSize = dataTypeInfo.GetByteSize();
                    }
                    else {
                        maskSize = this.GetTypeInfo2().EncodingMask.Size;
                    }
                    if (maskSize == -1) {
                        maskSize = sizeof(Int32);
                    }
                    if (maskSize == sizeof(Byte)) {
                        encoder.WriteByte("EncodingMask", (Byte)maskData.Value);
                    }
                    else if (maskSize == sizeof(Int16)) {
                        encoder.WriteInt16("EncodingMask", (Int16)maskData.Value);
                    }
                    else if (maskSize <= sizeof(Int32)) {
                        encoder.WriteInt32("EncodingMask", (Int32)maskData.Value);
                    }
                    else if (maskSize <= sizeof(Int64)) {
                        encoder.WriteInt64("EncodingMask", maskData.Value);
                    }
                }
                // Without a mask the switches see zero, which disables every field switched by a
                // mask bit.
                return maskData.GetValueOrDefault();
            }

            private void EncodeFields(Opc.Ua.IEncoder encoder) {
                var isBinary = EncoderExtensions.IsBinary(encoder);
                var position = EncoderExtensions.GetPosition(encoder);
                var sequencedBits = new List<Bit>();
                var mask = this.WriteMask(encoder, out var start);
                for (var i = start; i < _fields.Length; i++) {
                    var field = _fields[i];
                    try {
                        if (isBinary) {
                            OpcData.DynamicDataStore.CollectSequencedBits(encoder, field, sequencedBits);
                            // While the buffer still holds bits after collecting, the current
                            // field was a bit field, so nothing more is written for it yet. Only
                            // after a flush does the buffer become empty and the field get
                            // encoded.
                            if (sequencedBits.Count > 0) {
                                continue;
                            }
                        }
                        if (i > 0 || field.GetSwitchIndex() != -1) {
                            field.UpdateFromFieldsUpTo(_fields, mask, i);
                        }
                        if (field.IsEnabled()) {
                            if (isBinary && position != -1 && field.GetBitIndex() != -1) {
                                // Zero bytes pad the output up to the field's offset before its
                                // value. This mirrors SkipToOffset on decode.
                                OpcData.DynamicDataStore.WritePadding(encoder, field, position + field.GetBitIndex());
                            }
                            this.EncodeField(encoder, field);
                        }
                    } catch (Exception exception) {
                        Opc.Ua.EncodingProcessorExtensions.Fail(encoder, field.GetFieldName(), field.GetEncodedType(), null, null, null, null, null, null, exception);
                        throw;
                    }
                }
                if (isBinary && sequencedBits.Count > 0) {
                    OpcData.DynamicDataStore.WriteSequencedMask(encoder, sequencedBits);
                }
            }

            private void EncodeField(Opc.Ua.IEncoder encoder, OpcData.DataField field) {
                field.ApplyEncodingContext(encoder);
                var dataLength = field.GetLength();
                var declaredType = field.GetDeclaredType();
                var encodedType = field.GetEncodedType();
                var dataValue = field.GetValue();
                // Values of object-typed fields are unwrapped. A Variant is sent as its inner
                // value unless the field is encoded as a Variant itself.
                if (TypeHierarchy.IsObjectType(declaredType)) {
                    dataValue = ConversionExtensions.Unwrap<Object>(dataValue);
                    if (dataValue is Opc.Ua.Variant variant) {
                        if (encodedType != typeof(Opc.Ua.Variant)) {
                            dataValue = variant.Value;
                        }
                    }
                }
                if (dataLength == -1L) {
                    EncoderExtensions.WriteValue(encoder, field.GetFieldName(), dataValue, encodedType);
                    return;
                }
                declaredType = TypeHierarchy.GetNonNullableType(declaredType);
                encodedType = TypeHierarchy.GetNonNullableType(encodedType);
                EncoderExtensions.WriteArray(encoder, field.GetFieldName(), dataValue, encodedType, declaredType, dataLength);
            }
        }

        #endregion

        #region nested: DataField

        internal sealed class DataField {
            private readonly IOpcDataFieldInfo _field;
            private readonly Int32 _index;
            private Int64? _length;
            private Object _value;
            private Boolean _isDynamic;
            private Boolean _isEnabled;
            private readonly Boolean _isFlagged;
            private readonly Boolean _isActive;
            private readonly Int32 _bitIndex;
            private readonly Type _declaredType;
            private Type _encodedType;

            /// <summary>
            /// The declared type is what the field holds, and the encoded type is what goes over
            /// the wire. Optional value-type fields are declared nullable but encoded without
            /// Nullable. Dynamic payload fields are encoded through the wrapper type.
            /// </summary>
            public DataField(IOpcDataFieldInfo field, Int32 index) {
                _field = field;
                _index = index;
                this.SetEnabled(true);

                var fieldInfo = _field as global::DataField;
                if (fieldInfo == null) {
                    var fieldReference = _field as DataFieldReference;
                    if (fieldReference != null) {
                        fieldInfo = fieldReference.GetField();
                    }
                }
                var fieldType = _field.FieldType;
                var declaredType = default(Type);
                var encodedType = default(Type);
                if (fieldInfo == null) {
                    declaredType = fieldType.UnderlyingType;
                    encodedType = declaredType;
                    // An optional value-type field, including each element of an array field,
                    // becomes nullable so that "no value" can be represented and picked up by the
                    // Auto mask.
                    if (_field.IsOptional && declaredType.IsValueType) {
                        if (fieldType.IsArray) {
                            declaredType = fieldType.GetElementType().UnderlyingType;
                        }
                        declaredType = typeof(Nullable<>).MakeGenericType(new[] { declaredType });
                        if (fieldType.IsArray) {
                            var rank = fieldType.GetArrayRank();
                            if (rank == 1) {
                                declaredType = declaredType.MakeArrayType();
                            }
                            else {
                                declaredType = declaredType.MakeArrayType(rank);
                            }
                        }
                    }
                    // Only fields backed by a field definition have a bit index. Here -1 means the
                    // field is read and written in sequence.
                    _bitIndex = -1;
                }
                else {
                    declaredType = fieldInfo.GetValueType();
                    encodedType = declaredType;
                    if (fieldType.IsSystemType) {
                        encodedType = fieldType.UnderlyingType;
                    }
                    else if (fieldType.IsArray) {
                        var elementType = fieldType.GetElementType().UnderlyingType;
                        if (TypeHierarchy.IsNullableType(elementType)) {
                            elementType = Nullable.GetUnderlyingType(elementType);
                            var rank = fieldType.GetArrayRank();
                            if (rank == 1) {
                                encodedType = elementType.MakeArrayType();
                            }
                            else {
                                encodedType = elementType.MakeArrayType(rank);
                            }
                        }
                    }
                    else if (TypeHierarchy.IsNullableType(declaredType)) {
                        encodedType = Nullable.GetUnderlyingType(declaredType);
                    }
                    _isActive = fieldInfo.IsActive();
                    _isFlagged = fieldInfo.IsFlagged();
                    _bitIndex = fieldInfo.GetBitIndex();
                }
                _declaredType = declaredType;
                this.SetEncodedType(encodedType);

                // "Dynamic payload types are encoded using their wrapper type."
                if (!fieldType.IsSystemType) {
                    if (fieldType.IsArray) {
                        var elementType = declaredType.GetElementType();
                        if (TypeHierarchy.IsDynamicPayloadType(elementType)) {
                            // Only OpcDataObject payloads stay dynamic. Their concrete encoded
                            // type is resolved later from the encoding context.
                            _isDynamic = elementType == typeof(OpcDataObject);
                            elementType = OpcData.ToWrapperType(elementType);
                            var rank = fieldType.GetArrayRank();
                            if (rank == 1) {
                                this.SetEncodedType(elementType.MakeArrayType());
                            }
                            else {
                                this.SetEncodedType(elementType.MakeArrayType(rank));
                            }
                        }
                    }
                    else if (TypeHierarchy.IsDynamicPayloadType(encodedType)) {
                        _isDynamic = declaredType == typeof(OpcDataObject);
                        this.SetEncodedType(OpcData.ToWrapperType(encodedType));
                    }
                }

                // "Set initial value of the field."
                if (!_field.IsOptional) {
                    if (declaredType.IsValueType) {
                        _value = Activator.CreateInstance(declaredType);
                        return;
                    }
                    var length = this.GetLength();
                    if (length != -1L && fieldType.IsArray) {
                        var elementType = declaredType.GetElementType();
                        _value = Array.CreateInstance(elementType, new[] { length });
                    }
                }
            }

            public Boolean IsEnabled() {
                return _isEnabled;
            }

            private void SetEnabled(Boolean value) {
                _isEnabled = value;
            }

            public Boolean HasValue() {
                return this.GetValue() != null;
            }

            public Boolean IsBit() {
                var sizeInBits = _field.FieldType.SizeInBits;
                return sizeInBits == 1L;
            }

            public Boolean IsBitArray() {
                var fieldType = _field.FieldType;
                if (fieldType.IsArray) {
                    var sizeInBits = fieldType.GetElementType().SizeInBits;
                    return sizeInBits == 1L;
                }
                return false;
            }

            public Boolean IsFlagged() {
                return _isFlagged;
            }

            public Boolean IsActive() {
                return _isActive;
            }

            public Boolean IsOptional() {
                return _field.IsOptional;
            }

            /// <summary>
            /// Gets the length of the field, or -1 if the field has no defined length.
            /// </summary>
            public Int64 GetLength() {
                // A length applied through ApplyLength takes priority. Without one, only a byte
                // array with a fixed type size gets an implicit length, and every other field
                // without a length is treated as scalar (-1).
                if (!_length.HasValue) {
                    var length = _field.Length;
                    if (length == null) {
                        if (this.GetDeclaredType() != typeof(Byte[])) {
                            return -1L;
                        }
                        var size = _field.FieldType.Size;
                        if (!size.HasValue) {
                            return -1L;
                        }
                        return size.GetValueOrDefault();
                    }
                    return length.Value;
                }
                return _length.GetValueOrDefault();
            }

            public String GetLengthFieldName() {
                return _field.Length?.Name;
            }

            public String GetFieldName() {
                return _field.Name;
            }

            public Int32 GetBitIndex() {
                return _bitIndex;
            }

            public Int32 GetSwitchIndex() {
                return _field.Switch?.Bit ?? -1;
            }

            public String GetSwitchFieldName() {
                if (_field.Switch?.Bit == -1) {
                    return _field.Switch.Name;
                }
                return null;
            }

            /// <summary>
            /// Resolves the current value of this field.
            /// </summary>
            /// <returns>
            /// The current value of this field.
            /// </returns>
            public Object GetValue() {
                return _value;
            }

            /// <summary>
            /// Values are converted to the declared type. Nullable targets accept null, and dynamic
            /// payload types accept assignable, convertible, primitive or numeric values. Enums
            /// reject another enum type, and everything else goes through Convert.ChangeType, which
            /// may throw.
            /// </summary>
            public void SetValue(Object value) {
                var valueType = this.GetDeclaredType();
                var valueNullable = false;
                var valueTestType = ConversionExtensions.GetValueType<Object>(value);

                // "If the target type is nullable, resolve its underlying type."
                if (TypeHierarchy.IsNullableType(valueType)) {
                    valueType = Nullable.GetUnderlyingType(valueType);
                    valueNullable = true;
                }

                if (valueNullable && value == null) {
                    _value = null;
                    return;
                }

                if (TypeHierarchy.IsDynamicPayloadType(valueType)) {
                    if (value != null
                        && !valueType.IsAssignableFrom(valueTestType)
                        && !TypeHierarchy.Implements(valueType, typeof(IConvertible))
                        && !ConversionExtensions.IsPrimitive<Object>(value)
                        && !ConversionExtensions.IsNumeric<Object>(value)) {
                        throw new InvalidCastException("Cannot implicitly convert value of type '" + TypeHierarchy.GetDescriptor(valueTestType) + "' to '" + TypeHierarchy.GetDescriptor(valueType) + "'.");
                    }
                    if (TypeHierarchy.IsObjectType(valueType)) {
                        _value = ConversionExtensions.Normalize<Object>(value);
                        return;
                    }
                    if (TypeHierarchy.IsBooleanType(valueType)) {
                        // For Boolean targets, a Bit value is normalized while other values are
                        // only unwrapped.
                        if (ConversionExtensions.IsBitValue<Object>(value)) {
                            _value = ConversionExtensions.Normalize<Object>(value);
                            return;
                        }
                        _value = ConversionExtensions.Unwrap<Object>(value);
                        return;
                    }
                    _value = value;
                    return;
                }

                if (valueType.IsEnum) {
                    // A number can be turned into an enum, but an enum of a different type throws
                    // instead of being converted by value.
                    if (valueTestType.IsEnum && valueType != valueTestType) {
                        throw new InvalidCastException("Cannot implicitly convert value of type '" + TypeHierarchy.GetDescriptor(valueTestType) + "' to '" + TypeHierarchy.GetDescriptor(valueType) + "'.");
                    }
                    _value = Enum.ToObject(valueType, value);
                    return;
                }

                _value = Convert.ChangeType(value, valueType);
            }

            public Bit GetBitValue() {
                var value = this.GetValue();
                if (value is Bit bit) {
                    return bit;
                }
                return default(Bit);
            }

            public Bit[] GetBitArrayValue() {
                var values = this.GetValue() as Bit[];
                if (values != null) {
                    return values;
                }
                return null;
            }

            public Boolean GetBoolValue() {
                // A non-Boolean field always reads as false here.
                return this.IsBooleanField() && (Boolean)Convert.ChangeType(this.GetValue(), typeof(Boolean));
            }

            public Int64 GetLongValue() {
                if (this.IsIntegerField()) {
                    return (Int64)Convert.ChangeType(this.GetValue(), typeof(Int64));
                }
                return 0L;
            }

            public Type GetDeclaredType() {
                return _declaredType;
            }

            public Type GetEncodedType() {
                return _encodedType;
            }

            private void SetEncodedType(Type type) {
                _encodedType = type;
            }

            private Boolean IsBitField() {
                return this.GetDeclaredType() == typeof(Bit) || this.GetDeclaredType() == typeof(Bit?);
            }

            private Boolean IsBooleanField() {
                return this.GetDeclaredType() == typeof(Boolean) || this.GetDeclaredType() == typeof(Boolean?);
            }

            private Boolean IsIntegerField() {
                var type = this.GetDeclaredType();
                var typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
                // The TypeCode range from Boolean to Int64 also includes Boolean and Char. Those
                // fields count as integer fields for lengths and switches.
                return typeCode >= TypeCode.Boolean && typeCode <= TypeCode.Int64;
            }

            public static OpcData.DataField FindField(OpcData.DataField[] fields, String name, Boolean ignoreCase) {
                return OpcData.DataField.FindFieldFrom(fields, name, 0, ignoreCase);
            }

            public static OpcData.DataField FindFieldFrom(OpcData.DataField[] fields, String name, Int32 index, Boolean ignoreCase) {
                for (var i = index; i < fields.Length; i++) {
                    var field = fields[i];
                    if (OpcData.DataField.MatchesName(field, name, ignoreCase)) {
                        return field;
                    }
                }
                return null;
            }

            public static OpcData.DataField FindLastField(OpcData.DataField[] fields, String name, Boolean ignoreCase) {
                return OpcData.DataField.FindLastFieldFrom(fields, name, fields.Length - 1, ignoreCase);
            }

            public static OpcData.DataField FindLastFieldFrom(OpcData.DataField[] fields, String name, Int32 index, Boolean ignoreCase) {
                for (var i = index; i >= 0; i--) {
                    var field = fields[i];
                    if (OpcData.DataField.MatchesName(field, name, ignoreCase)) {
                        return field;
                    }
                }
                return null;
            }

            public static Boolean MatchesName(OpcData.DataField field, String name, Boolean ignoreCase) {
                if (ignoreCase) {
                    return String.Equals(field._field.Name, name, StringComparison.OrdinalIgnoreCase);
                }
                return String.Equals(field._field.Name, name, StringComparison.Ordinal);
            }

            /// <summary>
            /// Only fields before this one are considered, and the mask is taken as zero.
            /// </summary>
            public void UpdateFromFields(OpcData.DataField[] fields) {
                this.UpdateFromFieldsUpTo(fields, 0L, _index - 1);
            }

            public void UpdateFromFieldsAt(OpcData.DataField[] fields, Int64 mask) {
                this.UpdateFromFieldsUpTo(fields, mask, _index - 1);
            }

            /// <summary>
            /// Lengths and switches that name another field are resolved from the nearest field
            /// with that name at or before the given index, searching backwards. A fixed length or
            /// a mask bit switch needs no lookup.
            /// </summary>
            public void UpdateFromFieldsUpTo(OpcData.DataField[] fields, Int64 mask, Int32 index) {
                var length = _field.Length;
                if (length != null) {
                    if (length.Value == -1L) {
                        var lengthField = default(OpcData.DataField);
                        for (var i = index; i >= 0; i--) {
                            var field = fields[i];
                            if (OpcData.DataField.MatchesName(field, length.Name, false)) {
                                lengthField = field;
                                break;
                            }
                        }
                        if (lengthField != null) {
                            this.ApplyLength(length, lengthField);
                        }
                    }
                    else {
                        this.ApplyLength(length);
                    }
                }
                var memberSwitch = _field.Switch;
                if (memberSwitch != null) {
                    if (memberSwitch.Bit == -1) {
                        var switchField = default(OpcData.DataField);
                        for (var i = index; i >= 0; i--) {
                            var field = fields[i];
                            if (OpcData.DataField.MatchesName(field, memberSwitch.Name, false)) {
                                switchField = field;
                                break;
                            }
                        }
                        if (switchField != null) {
                            this.ApplySwitch(memberSwitch, switchField);
                        }
                    }
                    else {
                        this.ApplySwitch(memberSwitch, mask);
                    }
                }
            }

            public Object ReadValue(Object instance) {
                var value = _field.GetValue(instance);
                this.SetValue(value);
                return value;
            }

            /// <summary>
            /// The dynamic type is resolved from the field type's encoding id through the context
            /// factory. It is resolved once, and after success the field stops being dynamic. If
            /// there is no context or no match, the wrapper type set at construction stays.
            /// </summary>
            public void ApplyEncodingContext(Opc.Ua.IEncodingProcessor encodingProcessor) {
                // "The dynamic encoding type depends on the actual type which
                //  cannot be determined statically."
                if (_isDynamic) {
                    var rank = 0;
                    var fieldType = _field.FieldType;
                    if (fieldType.IsArray) {
                        rank = fieldType.GetArrayRank();
                        fieldType = fieldType.GetElementType();
                    }
                    var context = encodingProcessor.Context;
                    var encodingType = encodingProcessor.EncodingType;
                    if (context != null) {
                        var encoding = fieldType.Encoding;
                        if (encoding != null) {
                            var encodingId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>((IOpcContainer<Opc.Ua.NodeId>)encoding.Id)?.Content;
                            var dynamicType = context.Factory.GetDynamicType(context, encodingId, new Opc.Ua.EncodingType?(encodingType));
                            // "Only if a dynamic data type could be resolved, it
                            //  overrides the static type of the field."
                            if (dynamicType != null) {
                                if (rank == 1) {
                                    dynamicType = dynamicType.MakeArrayType();
                                }
                                else if (rank > 1) {
                                    dynamicType = dynamicType.MakeArrayType(rank);
                                }
                                this.SetEncodedType(dynamicType);
                                _isDynamic = false;
                            }
                        }
                    }
                }
            }

            public void AssignValueTo(Object instance) {
                this.SetFieldValue(instance, this.GetValue());
            }

            public void SetFieldValue(Object instance, Object value) {
                _field.SetValue(instance, value);
            }

            public override String ToString() {
                var type = this.GetDeclaredType();
                if (TypeHierarchy.IsNullableType(type)) {
                    type = Nullable.GetUnderlyingType(type);
                    return String.Format("{0}? {1}", type, this.GetFieldName());
                }
                return String.Format("{0} {1}", type, this.GetFieldName());
            }

            /// <summary>
            /// A fixed negative length disables the field so it is neither read nor written.
            /// </summary>
            private void ApplyLength(OpcMemberLength length) {
                _length = length.Value;
                this.SetEnabled(this.GetLength() >= 0L);
            }

            /// <summary>
            /// A length taken from a field is valid only when that field is an integer field. A
            /// disabled length field counts as length 1, and a missing or negative value counts as
            /// -1, which disables this field.
            /// </summary>
            private void ApplyLength(OpcMemberLength length, OpcData.DataField lengthField) {
                var fieldLength = -1L;
                if (lengthField.IsIntegerField()) {
                    if (lengthField.IsEnabled()) {
                        if (lengthField.HasValue()) {
                            // Negative lengths are clamped to -1. For example, a stored -5 becomes
                            // -1 and the field is disabled.
                            fieldLength = Math.Max(lengthField.GetLongValue(), -1L);
                        }
                    }
                    else {
                        fieldLength = 1L;
                    }
                }
                _length = fieldLength;
                this.SetEnabled(fieldLength >= 0L);
            }

            private void ApplySwitch(OpcMemberSwitch memberSwitch, Int64 mask) {
                this.SetEnabled(memberSwitch.Matches(mask));
            }

            /// <summary>
            /// A switch field without a value leaves this field enabled. Otherwise a disabled
            /// switch field disables this field too, and Bit, Boolean or integer values decide the
            /// rest.
            /// </summary>
            private void ApplySwitch(OpcMemberSwitch memberSwitch, OpcData.DataField switchField) {
                var enabled = true;
                if (switchField.HasValue()) {
                    enabled = switchField.IsEnabled();
                    if (enabled) {
                        if (switchField.IsBitField()) {
                            enabled = (Boolean)switchField.GetBitValue();
                        }
                        else if (switchField.IsBooleanField()) {
                            enabled = switchField.GetBoolValue();
                        }
                        else if (switchField.IsIntegerField()) {
                            var switchValue = switchField.GetLongValue();
                            enabled = memberSwitch.Matches(switchValue);
                        }
                    }
                }
                this.SetEnabled(enabled);
            }
        }

        #endregion

        internal interface IValueHolder {
            Object GetValue();

            void SetValue(Object value);
        }
    }
}
