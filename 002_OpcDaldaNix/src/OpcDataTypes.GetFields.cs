using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides helper methods for working with enumerator types.
    /// </summary>
    public static partial class OpcDataTypes
    {
        /// <summary>
        /// Returns the fields of an enumerator type where the type of the field
        /// is the enumerator type.
        /// </summary>
        /// <param name="enumType">
        /// The type of the enumerator to retrieve the enumerator fields from.
        /// </param>
        /// <param name="memberOrigins">
        /// Specifies whether only explicit (<see cref="OpcEnumMemberOrigins.Explicit"/>)
        /// enumerator fields should be retrieved.
        /// </param>
        /// <returns>
        /// <see cref="IEnumerable{T}"/> of <see cref="OpcDataTypeEntry"/>
        /// containing the fields of the enumerator type.
        /// </returns>
        public static IEnumerable<OpcDataTypeEntry> GetFields(Type enumType, OpcEnumMemberOrigins memberOrigins)
        {
            // Enum types are value types, so this yields the zero value; it only serves as the
            // target for reading static fields, which ignore the instance.
            object enumInstance = Activator.CreateInstance(enumType);

            bool getExplicitFieldsOnly =
                (memberOrigins & OpcEnumMemberOrigins.Explicit) == OpcEnumMemberOrigins.Explicit;

            // Includes the compiler-generated instance field value__, whose type is the underlying
            // integer type and not an enum, so the IsEnum check below drops it.
            var fieldInfoArr = enumType.GetFields();
            for (int fieldIndex = 0; fieldIndex < fieldInfoArr.Length; fieldIndex++)
            {
                var fieldInfo = fieldInfoArr[fieldIndex];

                Type fieldType = fieldInfo.FieldType;
                if (fieldType.IsEnum)
                {
                    var enumMemberAttribute = AttributeReader
                        .GetCustomAttribute<EnumMemberAttribute>(fieldInfo);
                    var memberAttribute = AttributeReader
                        .GetCustomAttribute<OpcEnumMemberAttribute>(fieldInfo);

                    // With Explicit set, members without an OpcEnumMemberAttribute are skipped
                    // even if they carry an EnumMemberAttribute.
                    if (getExplicitFieldsOnly && memberAttribute == null)
                    {
                        continue;
                    }

                    // Name precedence: OpcEnumMemberAttribute.Name, then
                    // EnumMemberAttribute.Value, then the declared field name.
                    string name =
                        memberAttribute?.Name ??
                        enumMemberAttribute?.Value ??
                        fieldInfo.Name;
                    object value = fieldInfo.GetValue(enumInstance);

                    // Description is null unless an OpcEnumMemberAttribute is present.
                    yield return new OpcDataTypeEntry(
                        name,
                        memberAttribute?.Description,
                        value);
                }
            }
        }
    }
}
