using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Describes the meta data of a data field of an <see cref="OpcDataObject"/>
    /// with support for additional I/O functionality.
    /// </summary>
    public sealed class OpcDataField
    {
        private readonly OpcData.StructureField store;
        private readonly OpcDataObject @object;

        internal OpcDataField(OpcDataObject @object, OpcData.StructureField store)
        {
            this.@object = @object;
            this.store = store;
        }

        /// <summary>
        /// Gets a boolean indicating whether the field exists.
        /// </summary>
        public bool Exists
        {
            get => this.store.IsActive();
        }

        /// <summary>
        /// Gets a boolean indicating whether the field has a value assigned.
        /// </summary>
        public bool HasValue
        {
            get => this.store.HasValue();
        }

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        public string Name
        {
            get => this.store.GetName();
        }

        /// <summary>
        /// Gets a boolean indicating whether the field is optional.
        /// </summary>
        public bool IsOptional
        {
            get => this.store.IsOptional();
        }

        /// <summary>
        /// Gets the current length value of the field.
        /// </summary>
        public long Length
        {
            get => this.store.GetLength();
        }

        /// <summary>
        /// Gets the length field.
        /// </summary>
        public OpcDataField LengthField
        {
            get => this.@object.GetField(this.store.GetLengthFieldName());
        }

        /// <summary>
        /// Gets the switch field.
        /// </summary>
        public OpcDataField SwitchField
        {
            get => this.@object.GetField(this.store.GetSwitchName());
        }

        /// <summary>
        /// Gets the value of the field.
        /// </summary>
        public object Value
        {
            get => this.store.GetFieldValue();
            set
            {
                // The value is written first. The encoding mask is then rebuilt for dynamic
                // structures so that optional fields match the values now present.
                this.store.SetFieldValue(value);

                if (this.@object.DataStore is OpcData.DynamicStructure objectStore)
                {
                    objectStore.ApplyEncodingMask();
                }
            }
        }

        /// <summary>
        /// Gets the type of the value assigned to the field.
        /// </summary>
        public Type ValueType
        {
            get => this.store.GetWireType();
        }

        /// <summary>
        /// Gets the string representation of the field.
        /// </summary>
        public override string ToString()
        {
            var value = this.Value;
            var type = this.ValueType;

            // Null is shown as a word, and strings are quoted so an empty string can be told apart
            // from a null one.
            if (value is null)
            {
                value = FxStrings.Null;
            }
            else if (type == typeof(string))
            {
                value = $@"""{value}""";
            }
            
            // Nullable types print as the underlying type with a '?' in front of the name, for
            // example "System.Int32?Count = 5".
            if (UaTypeConverter.IsNullableType(type))
            {
                type = Nullable.GetUnderlyingType(type);
                return $"{type}?{this.Name} = {value}";
            }
            else
            {
                return $"{type} {this.Name} = {value}";
            }
        }
    }
}
