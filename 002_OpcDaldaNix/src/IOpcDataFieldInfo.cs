using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the information about a field of a data type.
    /// </summary>
    public interface IOpcDataFieldInfo
    {
        /// <summary>
        /// Gets the type that declares the field.
        /// </summary>
        IOpcDataTypeInfo DeclaringType { get; }

        /// <summary>
        /// Gets the type of the field.
        /// </summary>
        IOpcDataTypeInfo FieldType { get; }

        /// <summary>
        /// Gets a value indicating whether the field is optional.
        /// </summary>
        bool IsOptional { get; }

        /// <summary>
        /// Gets the length of the field.
        /// </summary>
        OpcMemberLength Length { get; }

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the type the field was taken from.
        /// </summary>
        IOpcDataTypeInfo ReflectedType { get; }

        /// <summary>
        /// Gets the switch of the field, or <c>null</c>.
        /// </summary>
        OpcMemberSwitch Switch { get; }

        /// <summary>
        /// Gets the value of the field of the instance specified.
        /// </summary>
        object GetValue(object instance);

        /// <summary>
        /// Sets the value of the field of the instance specified.
        /// </summary>
        void SetValue(object instance, object value);
    }
}
