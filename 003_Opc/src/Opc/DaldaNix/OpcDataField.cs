/*
 * Presents one field of an OpcDataObject by forwarding each query to a per-field store. It keeps
 * the owning object so that linked length and switch fields can be looked up by name. A write goes
 * through the store and then refreshes field lengths when the owner has a dynamic store.
 */
using System;

namespace Opc.DaldaNix
{
    public sealed class OpcDataField
    {
        private readonly OpcDataObject m_owner;
        private readonly OpcData.DataField m_store;

        internal OpcDataField(OpcDataObject owner, OpcData.DataField store)
        {
            this.m_owner = owner;
            this.m_store = store;
        }

        public bool Exists
        {
            get { return this.m_store.IsEnabled(); }
        }

        public bool HasValue
        {
            get { return this.m_store.HasValue(); }
        }

        public string Name
        {
            get { return this.m_store.GetFieldName(); }
        }

        public bool IsOptional
        {
            get { return this.m_store.IsOptional(); }
        }

        public Int64 Length
        {
            get { return this.m_store.GetLength(); }
        }

        /// <summary>
        /// Resolved by name through the owner on every read. GetField returns null for a null or
        /// empty name or when no field matches, so this property may be null.
        /// </summary>
        public OpcDataField LengthField
        {
            get { return this.m_owner.GetField(this.m_store.GetLengthFieldName()); }
        }

        public OpcDataField SwitchField
        {
            get { return this.m_owner.GetField(this.m_store.GetSwitchFieldName()); }
        }

        public object Value
        {
            get { return this.m_store.GetValue(); }
            set
            {
                this.m_store.SetValue(value);

                // Field lengths are recomputed after every write, but only when the owner is
                // backed by a DynamicDataStore; other stores skip this step.
                if (this.m_owner.DataStore is OpcData.DynamicDataStore store)
                {
                    store.UpdateFieldLengths();
                }
            }
        }

        public Type ValueType
        {
            get { return this.m_store.GetDeclaredType(); }
        }

        /// <summary>
        /// A null value prints as null, and a string value is quoted. A nullable type prints as its
        /// underlying type followed by '?', so an int? field Count holding 5 reads "System.Int32?
        /// Count = 5".
        /// </summary>
        public override string ToString()
        {
            var value     = this.Value;
            var valueType = this.ValueType;

            if (value == null)
            {
                value = "null";
            }
            else if (valueType == typeof(string))
            {
                value = $@"""{value}""";
            }

            if (valueType.IsNullable())
            {
                valueType = Nullable.GetUnderlyingType(valueType);
                return $"{valueType}? {this.Name} = {value}";
            }
            else
            {
                return $"{valueType} {this.Name} = {value}";
            }
        }
    }
}
