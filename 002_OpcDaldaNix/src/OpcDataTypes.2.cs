/*
 * Lists an enum type's members as EnumEntry values. Each name comes from the OPC member attribute,
 * else from the EnumMember value, else from the field name. Only the OPC attribute supplies a
 * description.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    ///     Provides helper methods for working with OPC UA data types.
    /// </summary>
    public static partial class OpcDataTypes {
        private static IEnumerable<EnumEntry> GetEnumValues(Type enumType) {
            // A default instance serves as the GetValue argument; for the static member fields it
            // is not read.
            var enumInstance = Activator.CreateInstance(enumType);
            var enumFields = enumType.GetFields();

            foreach (FieldInfo field in enumFields) {
                // An enum's public instance field that holds its underlying value has a non-enum
                // type and is skipped. The named members are typed as the enum itself.
                if (!field.FieldType.IsEnum)
                    continue;

                var enumMemberAttribute = AttributeExtensions.GetAttribute<EnumMemberAttribute>(field);
                var opcMemberAttribute = AttributeExtensions.GetAttribute<OpcEnumMemberAttribute>(field);

                var enumFieldName = opcMemberAttribute?.Name ?? enumMemberAttribute?.Value ?? field.Name;
                var enumFieldDescription = opcMemberAttribute?.Description;
                var enumFieldValue = field.GetValue(enumInstance);

                yield return new EnumEntry(enumFieldName, enumFieldDescription, enumFieldValue);
            }

            yield break;
        }
    }
}
