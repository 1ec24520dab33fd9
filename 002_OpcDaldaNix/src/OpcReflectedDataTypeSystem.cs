using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A <see cref="OpcDataTypeSystem"/> that reflects a .NET type system.
    /// </summary>
    internal class OpcReflectedDataTypeSystem
        : OpcDataTypeSystem
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OpcReflectedDataTypeSystem"/>.
        /// </summary>
        /// <param name="nodeId">The unique identifier of the data type system.</param>
        /// <param name="name">The browse name of the data type system.</param>
        /// <param name="encodingType">The binary encoding type of the type system.</param>
        public OpcReflectedDataTypeSystem(OpcNodeId nodeId, OpcName name, OpcEncodingType encodingType)
            : base(nodeId, name, encodingType)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcReflectedDataTypeSystem"/>.
        /// </summary>
        /// <param name="nodeId">The unique identifier of the data type system.</param>
        /// <param name="name">The browse name of the data type system.</param>
        /// <param name="encodingType">The binary encoding type of the type system.</param>
        /// <param name="fallbackTypeSystem">The fallback type system.</param>
        public OpcReflectedDataTypeSystem(OpcNodeId nodeId, OpcName name, OpcEncodingType encodingType, OpcDataTypeSystem fallbackTypeSystem)
            : base(nodeId, name, encodingType, fallbackTypeSystem)
        { }

        /// <inheritdoc/>
        public override OpcTypeSystem<OpcDataTypeInfo> FallbackTypeSystem => base.FallbackTypeSystem ?? OpcDataTypeSystem.Dynamic;

        /// <summary>
        /// Adds a reflected <see cref="OpcReflectedDataType"/> to the type system.
        /// </summary>
        /// <param name="reflectedType">The <see cref="OpcReflectedDataType"/> to add.</param>
        /// <returns>A <see cref="OpcDataTypeInfo"/> that was added.</returns>
        internal OpcDataTypeInfo AddType(OpcReflectedDataType reflectedType)
        {
            if (reflectedType == null)
                throw new ArgumentNullException(nameof(reflectedType));

            OpcDataTypeInfo typeInfo = null;
            // A type of the global namespace has none (null); it counts as the empty namespace.
            string typeNamespace = reflectedType.UnderlyingType.Namespace ?? string.Empty;

            if (reflectedType.IsEnum)
            {
                // Enums take their namespace from the type identifier when it has a value.
                // Otherwise the CLR namespace of the underlying type is kept.
                typeNamespace = reflectedType.TypeId.Namespace.Value ?? typeNamespace;
            }
            else
            {
                // Other types use the namespace of the encoding that matches this system's
                // encoding type. With no matching encoding, the CLR namespace is kept.
                var encoding = ArrayHelpers.FirstElementOrDefault(OpcEncoding.Of(this.EncodingType, reflectedType.Encodings));
                if (encoding != null)
                {
                    typeNamespace = encoding.Namespace.Value ?? typeNamespace;
                }
            }

            // Dictionaries are keyed by the resolved namespace, not by the CLR namespace. Two CLR
            // namespaces mapped to one namespace therefore share a dictionary. The empty namespace
            // is no key to look up by; its dictionary is found among the added ones by its id.
            var dictionary = typeNamespace.Length != 0 ? this.GetDictionary(typeNamespace)
                : Array.Find(this.SnapshotDictionaries(), d => d.NodeId == reflectedType.TypeId.Namespace.GetId(typeNamespace));
            // A missing dictionary is created empty and registered, so later types in the same
            // namespace reuse it.
            if (dictionary == null)
            {
                string underlyingTypeNamespace = reflectedType.UnderlyingType.Namespace ?? string.Empty;

                var @namespace = reflectedType.TypeId.Namespace;
                // Id and name come from the CLR namespace, while the dictionary is still filed
                // under the resolved namespace; with none (global namespace), under the type id's.
                var namespaceId = @namespace.GetId(underlyingTypeNamespace);
                var namespaceName = @namespace.GetName(underlyingTypeNamespace);

                dictionary = new OpcReflectedDataTypeDictionary(this, namespaceId, namespaceName, typeNamespace.Length != 0 ? (OpcNamespace)typeNamespace : @namespace, Array.Empty<Type>());
                this.AddDictionary(dictionary);
            }

            if (dictionary != null)
            {
                // Lookup is by type identifier first, then by name. Adding a type twice returns
                // the existing entry instead of duplicating it.
                typeInfo = dictionary.GetType(reflectedType.TypeId) ?? dictionary.GetType(reflectedType.Name);
                if (typeInfo == null)
                {
                    typeInfo = new OpcReflectedDataTypeInfo(reflectedType, dictionary);
                    dictionary.AddType(typeInfo);
                }
            }

            return typeInfo;
        }

        /// <summary>
        /// Removes a reflected <see cref="OpcReflectedDataType"/> from the type system.
        /// </summary>
        /// <param name="reflectedType">The <see cref="OpcReflectedDataType"/> to remove.</param>
        /// <returns>A <see cref="OpcDataTypeInfo"/> that was removed.</returns>
        internal OpcDataTypeInfo RemoveType(OpcReflectedDataType reflectedType)
        {
            if (reflectedType == null)
                throw new ArgumentNullException(nameof(reflectedType));

            OpcDataTypeInfo typeInfo = null;

            // Only the matching encoding's namespace is searched here, unlike in AddType. Without
            // such an encoding nothing is removed and null is returned.
            var encoding = ArrayHelpers.FirstElementOrDefault(OpcEncoding.Of(this.EncodingType, reflectedType.Encodings));
            if (encoding != null)
            {
                var dictionary = this.GetDictionary(encoding.Namespace);
                if (dictionary != null)
                {
                    typeInfo = dictionary.GetType(reflectedType.TypeId) ?? dictionary.GetType(reflectedType.Name);
                    if (typeInfo != null)
                    {
                        dictionary.RemoveType(typeInfo);
                    }
                }
            }

            return typeInfo;
        }
    }
}
