using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides auxiliary mechanisms for working with OPC data types.
    /// </summary>
    public static partial class OpcDataTypes
    {
        #region Methods
        /// <summary>
        /// Returns an enumeration containing the members, and corresponding
        /// metadata for an enumeration type.
        /// </summary>
        /// <param name="enumType">
        /// The type of the enumeration to inspect.
        /// </param>
        /// <param name="origin">
        /// One of the enumeration constants that specifies what origin to use for
        /// the metadata entries.
        /// </param>
        /// <returns>
        /// An enumeration containing the members, and corresponding metadata, for
        /// the enumeration type.
        /// </returns>
        internal static IEnumerable<OpcDataTypes.EnumMemberInfo> EnumerateMembers(Type enumType, OpcEnumMemberOrigins origin)
        {
            // A default instance is needed because GetValue on a static enum field still takes an
            // object argument.
            var enumValue = Activator.CreateInstance(enumType);

            // With the Explicit flag, only members marked with OpcEnumMemberAttribute are listed.
            bool excludeNonexpliciteEntries = (origin & OpcEnumMemberOrigins.Explicit) == OpcEnumMemberOrigins.Explicit;

            var fields = enumType.GetFields();

            for (int i = 0; i < fields.Length; i++)
            {
                var field = fields[i];

                // Filters out value__, the instance backing field, which has the underlying
                // integral type rather than the enum type.
                if (!field.FieldType.IsEnum)
                    continue;

                var memberAttribute = AttributeLookup.GetAttribute<EnumMemberAttribute>(field);
                var opcAttribute = AttributeLookup.GetAttribute<OpcEnumMemberAttribute>(field);

                if (excludeNonexpliciteEntries && opcAttribute == null)
                    continue;

                // Naming priority: OPC attribute name, then the EnumMember value, then the field
                // name itself.
                string enumName = opcAttribute?.Name ?? memberAttribute?.Value ?? field.Name;
                string enumDescription = opcAttribute?.Description;
                var enumMemberValue = field.GetValue(enumValue);

                yield return new OpcDataTypes.EnumMemberInfo(enumName, enumDescription, enumMemberValue);
            }
        }
        #endregion
    }
}
