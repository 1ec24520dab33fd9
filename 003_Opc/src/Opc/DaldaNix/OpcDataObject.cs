/*
 * Represents a structured OPC data value whose fields are exposed as OpcDataField wrappers,
 * through indexers, name lookups and dynamic member access. Fields and type info come from the
 * store only when it is a DynamicDataStore; they are built on first use and cached. With other
 * stores there are no fields and no type info. Dynamic binding is handed to a meta object that
 * forwards get, set and member-name requests to the store's own meta object.
 */
using System;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

namespace Opc.DaldaNix
{
    public sealed class OpcDataObject : OpcData, IDynamicMetaObjectProvider
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private OpcDataField[] m_fields;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private OpcDataTypeInfo m_typeInfo;

        /// <summary>
        /// The DynamicDataStore is created from dataType before the IsStruct check runs. A
        /// non-structured type is rejected with ArgumentException only after that store is built.
        /// </summary>
        public OpcDataObject(OpcDataTypeInfo dataType)
            : base(new DynamicDataStore(dataType))
        {
            if (!dataType.IsStruct)
            {
                throw new ArgumentException($"The data type '{dataType.Name}' is not a structured data type.");
            }
        }

        internal OpcDataObject(IOpcDataStore store)
            : base(store) { }

        public OpcDataField this[int index]
        {
            get
            {
                // An index outside 0..Length-1 returns null instead of throwing; with three
                // fields, -1 and 3 both give null. The first access goes through GetFields, which
                // returns a copy, and later accesses use the cached array.
                var fields = this.m_fields ?? this.GetFields();

                if (index < 0 || index >= fields.Length)
                {
                    return null;
                }

                return fields[index];
            }
        }

        public OpcDataField this[string name]
        {
            get { return this.GetField(name); }
        }

        /// <summary>
        /// A linear search using ordinal, case-sensitive comparison, in which the first of any
        /// duplicate names wins. A null or empty name returns null without building the field list.
        /// </summary>
        public OpcDataField GetField(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }

            var fields = this.m_fields ?? this.GetFields();

            for (int i = 0; i < fields.Length; i++)
            {
                var field = fields[i];
                if (String.Equals(field.Name, name, StringComparison.Ordinal))
                {
                    return field;
                }
            }

            return null;
        }

        /// <summary>
        /// The cache is built once, by mapping each field of the dynamic store through CreateField,
        /// and nothing here rebuilds it. A non-dynamic store caches an empty array. Each call
        /// returns a fresh copy, so callers cannot change the cached array.
        /// </summary>
        public OpcDataField[] GetFields()
        {
            if (this.m_fields == null)
            {
                if (this.DataStore is DynamicDataStore dynamicStore)
                {
                    this.m_fields = dynamicStore.SelectFields<OpcDataField>(this.CreateField).ToArray();
                }
                else
                {
                    this.m_fields = Array.Empty<OpcDataField>();
                }
            }

            return this.m_fields.ToArray();
        }

        DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression parameter)
        {
            return new DataObjectMetaObject(parameter, this);
        }

        /// <summary>
        /// Uses the store's type info as it is when it is already an OpcDataTypeInfo, and otherwise
        /// looks one up from its UnderlyingType. Only a found value is cached, so a null result is
        /// looked up again on every call.
        /// </summary>
        public OpcDataTypeInfo GetTypeInfo()
        {
            if (this.m_typeInfo == null)
            {
                if (this.DataStore is DynamicDataStore dynamicStore)
                {
                    var dataTypeInfo = dynamicStore.GetTypeInfo2();

                    if (dataTypeInfo is OpcDataTypeInfo info)
                    {
                        this.m_typeInfo = info;
                    }
                    else
                    {
                        var underlyingType = dataTypeInfo.UnderlyingType;

                        if (underlyingType != null)
                        {
                            this.m_typeInfo = OpcData.GetTypeInfo(underlyingType);
                        }
                    }
                }
            }

            return this.m_typeInfo;
        }

        public bool HasField(string name)
        {
            return this.GetField(name) != null;
        }

        public bool TryGetField(string name, out OpcDataField field)
        {
            field = this.GetField(name);
            return field != null;
        }

        /// <summary>
        /// Binds every wrapper to this object so that its length and switch fields resolve through
        /// GetField.
        /// </summary>
        private OpcDataField CreateField(DataField store)
        {
            return new OpcDataField(this, store);
        }

        private sealed class DataObjectMetaObject : DynamicMetaObject
        {
            private readonly DynamicMetaObject m_baseObject;

            public DataObjectMetaObject(Expression expression, OpcDataObject value)
                : base(expression, BindingRestrictions.Empty, value)
            {
                // The store's meta object is built over an expression that casts the incoming
                // parameter to OpcDataObject and reads its DataStore, so the bindings it produces
                // act on the store at run time. Without a dynamic store m_baseObject stays null,
                // and every bind below falls back to the default DynamicMetaObject behaviour.
                var storeProperty = Expression.Property(
                    Expression.Convert(expression, typeof(OpcDataObject)), "DataStore");

                if (value.DataStore is DynamicDataStore dynamicStore)
                {
                    this.m_baseObject = dynamicStore.GetMetaObject(storeProperty);
                }
            }

            public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
            {
                if (this.m_baseObject == null)
                {
                    return base.BindGetMember(binder);
                }
                else
                {
                    return this.m_baseObject.BindGetMember(binder);
                }
            }

            public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
            {
                if (this.m_baseObject == null)
                {
                    return base.BindSetMember(binder, value);
                }
                else
                {
                    return this.m_baseObject.BindSetMember(binder, value);
                }
            }

            public override System.Collections.Generic.IEnumerable<string> GetDynamicMemberNames()
            {
                if (this.m_baseObject == null)
                {
                    return base.GetDynamicMemberNames();
                }
                else
                {
                    return this.m_baseObject.GetDynamicMemberNames();
                }
            }
        }
    }
}
