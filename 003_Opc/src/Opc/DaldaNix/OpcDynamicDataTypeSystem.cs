/*
 * A type system named "[dynamic]" with binary encoding that registers dynamic types in
 * dictionaries it creates on demand, one per namespace index, and removes them again. When no
 * other fallback is set, lookups it cannot answer fall back to the default data type system.
 */
namespace Opc.DaldaNix
{
    internal class OpcDynamicDataTypeSystem : OpcDataTypeSystem
    {
        public OpcDynamicDataTypeSystem()
            : base(
                  OpcNodeId.Null,
                  (OpcName)"[dynamic]",
                  OpcEncodingType.Binary)
        {
        }

        public override OpcTypeSystem<OpcDataTypeInfo> FallbackTypeSystem
            => base.FallbackTypeSystem ?? OpcDataTypeSystem.Default;

        /// <summary>
        /// Adding the same type twice is harmless: an existing entry, found by TypeId first and
        /// then by Name, is returned rather than replaced, so the first info registered for that id
        /// or name stays in effect.
        /// </summary>
        internal OpcDataTypeInfo AddType(OpcDynamicDataType dynamicType)
        {
            OpcValidate.NotNull(dynamicType, nameof(dynamicType));

            OpcNamespace typeNamespace = dynamicType.TypeId.Namespace;
            OpcDataTypeInfo typeInfo = null;

            // Each namespace index gets its own dictionary, for example index 2 gives
            // "Opc.DaldaNix.Dynamic2", which is created the first time it is needed.
            string dictionaryUri = "Opc.DaldaNix.Dynamic" + typeNamespace.Index;
            OpcDataTypeDictionary typeDictionary = this.GetDictionary(dictionaryUri);

            // The new dictionary gets an id and name built from the URI in the type's own
            // namespace, and the URI itself as its namespace.
            if (typeDictionary == null)
            {
                typeDictionary = new OpcDynamicDataTypeDictionary(
                    this,
                    typeNamespace.GetId(dictionaryUri),
                    typeNamespace.GetName(dictionaryUri),
                    (OpcNamespace)dictionaryUri);

                this.AddDictionary(typeDictionary);
            }

            if (typeDictionary != null)
            {
                typeInfo = typeDictionary.GetType(dynamicType.TypeId) ?? typeDictionary.GetType(dynamicType.Name);
                if (typeInfo == null)
                {
                    typeInfo = new OpcDynamicDataTypeInfo(dynamicType, typeDictionary);
                    typeDictionary.AddType(typeInfo);
                }
            }

            return typeInfo;
        }

        /// <summary>
        /// The dictionary is found through the namespace of the encoding that OpcEncoding.Of picks
        /// for this system's encoding type. The result is the removed info, or null when there is
        /// no such encoding, dictionary or matching type.
        /// </summary>
        internal OpcDataTypeInfo RemoveType(OpcDynamicDataType dynamicType)
        {
            OpcValidate.NotNull(dynamicType, nameof(dynamicType));

            OpcDataTypeInfo typeInfo = null;

            OpcEncoding typeEncoding = OpcEncoding.Of(this.EncodingType, dynamicType.Encodings);
            if (typeEncoding != null)
            {
                OpcDataTypeDictionary typeDictionary = this.GetDictionary(typeEncoding.Namespace);
                if (typeDictionary != null)
                {
                    typeInfo = typeDictionary.GetType(dynamicType.TypeId) ?? typeDictionary.GetType(dynamicType.Name);
                    if (typeInfo != null)
                    {
                        typeDictionary.RemoveType(typeInfo);
                    }
                }
            }

            return typeInfo;
        }
    }
}
