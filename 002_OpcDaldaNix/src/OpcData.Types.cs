using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The type queries of the class that the data type infos and systems call.
    /// </summary>
    public abstract partial class OpcData
    {
        #region Methods

        /// <summary>
        /// Determines whether the type is a data type applicable for the serialization and
        /// deserialization process (see <see cref="IsRegistrableType"/>).
        /// </summary>
        internal static bool IsDataType(Type type) => OpcData.IsRegistrableType(type);

        /// <summary>
        /// Gets the nearest base class of the type that is a data type, or the type of an
        /// <see cref="Opc.Ua.ExtensionObject"/> when the type derives from no data type; the
        /// <see cref="Opc.Ua.ExtensionObject"/> itself has none (null).
        /// </summary>
        internal static Type GetBaseDataType(Type type)
        {
            if (type == typeof(Opc.Ua.ExtensionObject))
            {
                return null;
            }

            var baseType = type?.BaseType;

            while (baseType != null && !OpcData.IsRegistrableType(baseType))
            {
                baseType = baseType.BaseType;
            }

            return baseType ?? typeof(Opc.Ua.ExtensionObject);
        }

        /// <summary>
        /// Gets the mapper that converts values of the type to the type of the stack. The SDK
        /// registers no mappers, so none is found.
        /// </summary>
        internal static bool TryGetTypeMapper(Type type, out IOpcDataTypeMapper mapper, out Type targetType)
        {
            mapper = null;
            targetType = null;
            return false;
        }

        #endregion
    }
}
