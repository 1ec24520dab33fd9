/*
 * Describes one member of a dynamic type: its name, field type, owning types and optional length,
 * switch and description. It can also hold a single value of its own, which GetValue and SetValue
 * read and write when SupportsValue is set.
 */
using System;

namespace Opc.DaldaNix
{
    internal class OpcDynamicDataTypeMember : IOpcDataFieldInfo
    {
        public OpcDynamicDataTypeMember(
            OpcDynamicDataType reflectedType,
            OpcDynamicDataType declaringType,
            IOpcDataTypeInfo fieldType,
            string name)
        {
            this.ReflectedType = reflectedType;
            this.DeclaringType = declaringType;
            this.FieldType = fieldType;
            this.Name = name;
        }

        public OpcDynamicDataType DeclaringType { get; }

        IOpcDataTypeInfo IOpcDataFieldInfo.DeclaringType => this.DeclaringType;

        public string Description { get; set; }

        public IOpcDataTypeInfo FieldType { get; }

        public bool IsOptional { get; set; }

        public OpcMemberLength Length { get; set; }

        public string Name { get; }

        public OpcDynamicDataType ReflectedType { get; }

        IOpcDataTypeInfo IOpcDataFieldInfo.ReflectedType => this.ReflectedType;

        public OpcMemberSwitch Switch { get; set; }

        internal bool SupportsValue { get; set; }

        internal object Value { get; set; }

        /// <summary>
        /// The instance argument is ignored: the value lives on the member, so all instances share
        /// it. Without SupportsValue, both methods throw NotSupportedException.
        /// </summary>
        public object GetValue(object instance)
        {
            if (this.SupportsValue)
            {
                return this.Value;
            }

            throw new NotSupportedException();
        }

        public void SetValue(object instance, object value)
        {
            if (this.SupportsValue)
            {
                this.Value = value;
                return;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Falls back to the field type's own text when it has no CLR type. Nullable value types
        /// print with a question mark, so a Nullable&lt;int&gt; field named Count gives
        /// "System.Int32? Count".
        /// </summary>
        public override string ToString()
        {
            Type fieldType = this.FieldType.UnderlyingType;
            if (fieldType == null)
            {
                return $"{this.FieldType} {this.Name}";
            }

            if (fieldType.IsNullable())
            {
                fieldType = Nullable.GetUnderlyingType(fieldType);
                return $"{fieldType}? {this.Name}";
            }
            else
            {
                return $"{fieldType} {this.Name}";
            }
        }
    }
}
