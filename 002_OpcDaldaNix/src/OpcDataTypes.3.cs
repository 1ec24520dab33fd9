using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace Opc.DaldaNix
{
    public static partial class OpcDataTypes
    {
        private static IEnumerable<OpcDataTypes.EnumItem> EnumMemberEnumerator(Type type, OpcEnumMemberOrigins origins)
        {
            // An instance is created only to read field values through; for an enum this is the
            // zero value.
            object current = Activator.CreateInstance(type);
            bool explicited = (origins & OpcEnumMemberOrigins.Explicit) == OpcEnumMemberOrigins.Explicit;

            // GetFields returns public fields only, so for an enum the internal value field is not
            // listed.
            foreach (var field in type.GetFields())
            {
                // Check if the field is an enumeration value...
                if (!field.FieldType.IsEnum)
                {
                    continue;
                }

                // Query the member name rather than using the field name of the enum...
                var enumMemberAttribute = field.GetCustomAttribute<EnumMemberAttribute>();
                var opcMemberAttribute = field.GetCustomAttribute<OpcEnumMemberAttribute>();

                // Skip the member if we are in explicit mode and no name given...
                if (explicited && opcMemberAttribute == null)
                {
                    // In explicit mode a member counts only if it carries an
                    // OpcEnumMemberAttribute.
                    continue;
                }

                // Name precedence: OPC attribute name, then the EnumMember value, then the plain
                // field name.
                string name = opcMemberAttribute?.Name ?? enumMemberAttribute?.Value ?? field.Name;
                object value = field.GetValue(current);

                yield return new EnumItem(name, opcMemberAttribute?.Description, value);
            }
        }
    }
}
