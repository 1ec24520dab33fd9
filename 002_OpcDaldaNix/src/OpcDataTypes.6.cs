/*
 * Uses reflection to turn each enum-typed public field of a given type into an entry holding a
 * display name, an optional description and the field's value.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.Serialization;
    using Opc.Ua;

    /// <summary>
    ///   Provides a list of predefined OPC UA data types.
    /// </summary>
    public static partial class OpcDataTypes
    {
        private static IEnumerable<EnumMemberEntry> GetTypes(Type dataTypesType)
        {
            // Activator.CreateInstance needs a public parameterless constructor; the instance lets
            // GetValue read instance fields as well as static ones.
            object instance = Activator.CreateInstance(dataTypesType);
            FieldInfo[] fields = dataTypesType.GetFields();

            for(int i = 0; i < fields.Length; ++i)
            {
                FieldInfo field = fields[i];

                // Fields that are not of an enum type are skipped.
                if (field.FieldType.IsEnum)
                {
                    var attr1 = field.GetCustomAttribute<EnumMemberAttribute>();
                    var attr2 = field.GetCustomAttribute<OpcEnumMemberAttribute>();

                    // The name is chosen in order: OpcEnumMemberAttribute.Name, then
                    // EnumMemberAttribute.Value, then the field name. For example, with only
                    // EnumMemberAttribute Value "A", the name is "A".
                    string name = attr2?.Name ?? attr1?.Value ?? field.Name;

                    object tag = field.GetValue(instance);

                    yield return new EnumMemberEntry(name, attr2?.Description, tag);
                }
            }
        }
    }
}
