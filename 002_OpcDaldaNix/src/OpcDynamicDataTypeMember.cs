/*
 * Describes one member of a dynamic data type. Its name, reflected and declaring types and field
 * type are fixed at construction, while description, optionality, length and switch can be set
 * later. Values are never read from an instance: when SupportsValue is set, GetValue and SetValue
 * use the single stored Value (as enum constants do), and otherwise they throw
 * NotSupportedException.
 */
using System;

namespace Opc.DaldaNix
{
    internal class OpcDynamicDataTypeMember : IOpcDataFieldInfo
    {
        #region Constructors

        public OpcDynamicDataTypeMember(OpcDynamicDataType reflectedType, OpcDynamicDataType declaringType, IOpcDataTypeInfo fieldType, string name)
        {
            ReflectedType = reflectedType;
            DeclaringType = declaringType;
            FieldType = fieldType;
            Name = name;
        }

        #endregion

        #region Properties

        public OpcDynamicDataType DeclaringType { get; }

        IOpcDataTypeInfo IOpcDataFieldInfo.DeclaringType => DeclaringType;

        public string Description { get; set; }

        public IOpcDataTypeInfo FieldType { get; }

        public bool IsOptional { get; set; }

        public OpcMemberLength Length { get; set; }

        public string Name { get; }

        public OpcDynamicDataType ReflectedType { get; }

        IOpcDataTypeInfo IOpcDataFieldInfo.ReflectedType => ReflectedType;

        public OpcMemberSwitch Switch { get; set; }

        internal bool SupportsValue { get; set; }

        internal object Value { get; set; }

        #endregion

        #region Methods

        public object GetValue(object instance)
        {
            if (SupportsValue)
            {
                return Value;
            }

            throw new NotSupportedException();
        }

        public void SetValue(object instance, object value)
        {
            if (SupportsValue)
            {
                Value = value;

                return;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Prints the type, then the name. A Nullable&lt;int&gt; field type prints "System.Int32?
        /// Name", and a field type with no CLR type falls back to its own ToString.
        /// </summary>
        public override string ToString()
        {
            var fieldType = FieldType.UnderlyingType;

            if (fieldType == null)
            {
                return $"{FieldType} {Name}";
            }

            if (fieldType.IsNullable())
            {
                fieldType = Nullable.GetUnderlyingType(fieldType);
                return $"{fieldType}? {Name}";
            }

            return $"{fieldType} {Name}";
        }

        #endregion
    }
}
