/*
 * Binary-encoded type system that keeps dynamic types in per-namespace dictionaries. AddType looks
 * a type up by id and then by name, and creates an OpcDynamicDataTypeInfo only when both lookups
 * miss, so a repeated add returns the existing info. RemoveType uses the same lookup, but finds
 * the dictionary through the namespace of the type's first encoding that matches this system's
 * encoding type.
 */
namespace Opc.DaldaNix
{
    internal class OpcDynamicDataTypeSystem : OpcDataTypeSystem
    {
        public OpcDynamicDataTypeSystem()
            : base(OpcNodeId.Null, "http://opcfoundation.org/BinarySchema/", OpcEncodingType.Binary)
        {
        }

        /// <summary>
        /// Uses the default type system when the base class provides no fallback.
        /// </summary>
        public override OpcTypeSystem<OpcDataTypeInfo> FallbackTypeSystem =>
            base.FallbackTypeSystem ?? Default;

        internal OpcDataTypeInfo AddType(OpcDynamicDataType dynamicType)
        {
            dynamicType.ThrowIfNull(nameof(dynamicType));

            var @namespace = dynamicType.TypeId.Namespace;
            OpcDataTypeInfo type = null;

            // The dictionary namespace is the configured prefix followed by the node id's
            // namespace index; for example, index 3 gives the prefix plus "3". The dictionary is
            // created and added on first use.
            var fallback = OpcSettings.Default.DynamicTypesFallbackNamespace + @namespace.Index;

            var typeDictionary = GetDictionary(fallback);

            if (typeDictionary == null)
            {
                typeDictionary = new OpcDynamicDataTypeDictionary(this, @namespace.GetId(fallback), @namespace.GetName(fallback), fallback);
                AddDictionary(typeDictionary);
            }

            if (typeDictionary != null)
            {
                type = typeDictionary.GetType(dynamicType.TypeId) ?? typeDictionary.GetType(dynamicType.Name);

                if (type == null)
                {
                    type = new OpcDynamicDataTypeInfo(dynamicType, typeDictionary);
                    typeDictionary.AddType(type);
                }
            }

            return type;
        }

        internal OpcDataTypeInfo RemoveType(OpcDynamicDataType dynamicType)
        {
            dynamicType.ThrowIfNull(nameof(dynamicType));

            OpcDataTypeInfo type = null;

            // If there is no matching encoding, or no dictionary for it, nothing is removed and
            // null is returned.
            var encoding = ArrayHelpers.FirstElementOrDefault(OpcEncoding.Of(EncodingType, dynamicType.Encodings));

            if (encoding != null)
            {
                var typeDictionary = GetDictionary(encoding.Namespace);

                if (typeDictionary != null)
                {
                    type = typeDictionary.GetType(dynamicType.TypeId) ?? typeDictionary.GetType(dynamicType.Name);

                    if (type != null)
                    {
                        typeDictionary.RemoveType(type);
                    }
                }
            }

            return type;
        }
    }
}
