using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents an OPC UA data object.
    /// <http://reference.opcfoundation.org/Core/Part5/v104/5.2.2.9/>
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    /// <ocsadoc order="8" />
    public sealed class OpcDataObject : OpcData, IDynamicMetaObjectProvider {
        /// <summary>
        /// Built on first use by GetFields and never rebuilt, so fields added to the store later
        /// are not picked up by this instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataField[] cachedFields;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataTypeInfo cachedTypeInfo;

        /// <summary>
        /// The texts of the messages, looked up by their ids.
        /// </summary>
        private static readonly ResourceLookup OpcResources = new ResourceLookup();

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataObject"/> class.
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="dataType"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="dataType"/> is not a structure.
        /// </exception>
        public OpcDataObject(OpcDataTypeInfo dataType)
            : base(new DynamicStructure(dataType)) {
            // The base constructor runs first, so a null dataType fails inside DynamicStructure
            // before this check is reached.
            if (!dataType.IsStruct) {
                throw new ArgumentException(OpcResources["Argument_NotStructureDataType_1"].ArgumentFormat(dataType.Name));
            }
        }
        internal OpcDataObject(IOpcDataStore dataStore)
            : base(dataStore) {
        }

        /// <summary>
        /// Gets the <see cref="OpcDataField"/> with the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="OpcDataField"/> with the specified index
        /// or <see langword="null"/> if no field exists for the specified index.
        /// </value>
        public OpcDataField this[int index] {
            get {
                // Reads the cache directly when it is set, which avoids the defensive copy
                // GetFields makes on every call.
                OpcDataField[] fields = cachedFields ?? GetFields();
                // Out-of-range indexes, including negative ones, return null rather than throwing,
                // matching the by-name lookup.
                if (index < 0 || index >= fields.Length) {
                    return null;
                }
                return fields[index];
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcDataField"/> with the specified name.
        /// </summary>
        /// <value>
        /// The <see cref="OpcDataField"/> with the specified field name
        /// or <see langword="null"/>
        /// if no field with the specified name exists.
        /// </value>
        public OpcDataField this[string name] {
            get { return GetField(name); }
        }

        #region Public Methods

        /// <summary>
        /// Gets the field with the specified name.
        /// </summary>
        /// <param name="name">The name of the field to get.</param>
        /// <returns>
        /// The <see cref="OpcDataField"/> with the specified field name
        /// or <see langword="null"/>
        /// if no field with the specified name exists.
        /// </returns>
        public OpcDataField GetField(string name) {
            // Null or empty names never match a field and return null without building the field
            // cache.
            if (String.IsNullOrEmpty(name)) {
                return null;
            }
            OpcDataField[] fields = cachedFields ?? GetFields();
            for (int i = 0; i < fields.Length; i++) {
                OpcDataField field = fields[i];
                // Matching is ordinal and case-sensitive, so "Value" and "value" are different
                // fields.
                if (String.Equals(field.Name, name, StringComparison.Ordinal)) {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the fields contained by the data object.
        /// </summary>
        /// <returns>
        /// The list of fields contained by the data object.
        /// </returns>
        public OpcDataField[] GetFields() {
            // Not thread-safe: two callers can both build the cache, and the last one to assign it
            // wins.
            if (cachedFields == null) {
                // Only a DynamicStructure store exposes fields; any other store yields an empty
                // set, so every lookup returns null.
                if (DataStore is DynamicStructure web) {
                    cachedFields = web.SelectFields(CreateField).ToArray();
                }
                else {
                    cachedFields = Array.Empty<OpcDataField>();
                }
            }
            // Returns a copy so callers cannot replace entries in the shared cache.
            return cachedFields.ToArray();
        }

        /// <summary>
        /// Lets the C# dynamic keyword resolve member access through DynamicMemberBinder.
        /// </summary>
        DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression expression) {
            return new DynamicMemberBinder(expression, this);
        }
        #endregion

        /// <summary>
        /// The copy's fields are built from its own store, not taken from this object's cache.
        /// </summary>
        protected internal override object DeepCopy() {
            var copy = (OpcDataObject)base.DeepCopy();
            copy.cachedFields = null;
            return copy;
        }

        /// <summary>
        /// Gets the typeinfo of the data object.
        /// </summary>
        /// <returns>
        /// The typeinfo of the data object.
        /// </returns>
        public OpcDataTypeInfo GetTypeInfo() {
            // A null result is not cached, so the lookup is repeated on every call until it
            // succeeds.
            if (cachedTypeInfo == null) {
                if (DataStore is DynamicStructure dos) {
                    IOpcDataTypeInfo typeInfo = dos.GetTypeInfo2();
                    if (typeInfo is OpcDataTypeInfo ndt) {
                        cachedTypeInfo = ndt;
                    } else {
                        // When the resolved info is not an OpcDataTypeInfo, it is looked up again
                        // by its CLR type; a null type leaves the result null.
                        Type type = typeInfo.UnderlyingType;
                        if (type != null) {
                            cachedTypeInfo = GetTypeInfo(type);
                        }
                    }
                }
            }
            return cachedTypeInfo;
        }

        /// <summary>
        /// Determines whether the data object contains a specific field.
        /// </summary>
        /// <param name="name">The name of the field to locate.</param>
        /// <returns>
        /// <see langword="true"/> if the field with the specified name exists;
        /// otherwise,
        /// <see langword="false"/>.
        /// </returns>
        public bool HasField(string name) {
            return GetField(name) != null;
        }

        /// <summary>
        /// Gets the field with the specified name.
        /// </summary>
        /// <param name="name">The name of the field to get.</param>
        /// <param name="field">
        /// When the method returns, contains the requested <see cref="OpcDataField"/>
        /// or <see langword="null"/> if no field with the specified name exists.
        /// This parameter is passed uninitialized.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the field with the specified name exists;
        /// otherwise,
        /// <see langword="false"/>.
        /// </returns>
        public bool TryGetField(string name, out OpcDataField field) {
            field = GetField(name);
            return field != null;
        }

        private OpcDataField CreateField(StructureField field) {
            return new OpcDataField(this, field);
        }

        /// <summary>
        /// Looks the texts of the messages up by their ids; a text is made from its id alone.
        /// </summary>
        private sealed class ResourceLookup {
            public string this[string id] => ResourceStringCache.Q(id);
        }

        /// <summary>
        /// Forwards dynamic get, set and member-name requests to the store's DataStore meta
        /// object, or to the default behaviour when the store is not a DynamicStructure.
        /// </summary>
        private sealed class DynamicMemberBinder : DynamicMetaObject {
            private readonly DynamicMetaObject dynamicInfoMetaObject;

            public DynamicMemberBinder(Expression expression, OpcDataObject dataObject)
                             : base(expression, BindingRestrictions.Empty, dataObject) {
                // Builds the expression that reads DataStore from the converted object, so
                // bindings work on the actual runtime instance rather than on the captured one.
                var convert = Expression.Convert(expression, typeof(OpcDataObject));
                var property = Expression.Property(convert, nameof(OpcData.DataStore));
                if (dataObject.DataStore is DynamicStructure data) {
                    dynamicInfoMetaObject = data.GetMetaObject(property);
                }
            }

            public override DynamicMetaObject BindGetMember(GetMemberBinder binder) {
                if (dynamicInfoMetaObject == null) {
                    return base.BindGetMember(binder);
                }
                return dynamicInfoMetaObject.BindGetMember(binder);
            }

            public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value) {
                if (dynamicInfoMetaObject == null) {
                    return base.BindSetMember(binder, value);
                }
                return dynamicInfoMetaObject.BindSetMember(binder, value);
            }

            public override IEnumerable<string> GetDynamicMemberNames() {
                if (dynamicInfoMetaObject == null) {
                    return base.GetDynamicMemberNames();
                }
                return dynamicInfoMetaObject.GetDynamicMemberNames();
            }
        }
    }
}
