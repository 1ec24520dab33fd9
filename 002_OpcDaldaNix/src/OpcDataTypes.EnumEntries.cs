using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Opc.DaldaNix
{
    public static partial class OpcDataTypes
    {
        /// <summary>
        /// Reads each enum member's name, description and value. The name comes from
        /// OpcEnumMemberAttribute first, then EnumMemberAttribute, and finally the field name.
        /// </summary>
        private static IEnumerable<EnumEntry> CreateEnumEntries(Type enumType)
        {
            // Enums are value types, so this yields the default instance that GetValue needs.
            var enumInstance = Activator.CreateInstance(enumType);

            foreach (FieldInfo field in enumType.GetFields())
            {
                // GetFields also returns non-enum public fields, so those are filtered out.
                if (!field.FieldType.IsEnum)
                    continue;

                var enumMemberAttribute = AttributeHelper.GetAttribute<EnumMemberAttribute>(field);
                var opcMemberAttribute = AttributeHelper.GetAttribute<OpcEnumMemberAttribute>(field);

                yield return new EnumEntry(
                    opcMemberAttribute?.Name ?? enumMemberAttribute?.Value ?? field.Name,
                    opcMemberAttribute?.Description,
                    field.GetValue(enumInstance));
            }
        }
    }
}
