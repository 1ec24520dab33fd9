/*
 * Builds the data type infos that a reflected dictionary exposes. It starts from the CLR types
 * given to its constructors and keeps those that OpcData.IsDataType accepts. RetrieveTypesCore
 * first passes on whatever the base dictionary yields. It then skips each non-enum type that has
 * no encoding for this dictionary's encoding type and namespace, and each type whose XML name is
 * already in the caller's knownTypes map. Each remaining type is wrapped in an
 * OpcReflectedDataTypeInfo. The stored sequence is enumerated lazily, each time the types are
 * retrieved.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataTypeDictionary :
        OpcDataTypeDictionary
    {
        /// <summary>
        /// Kept as the reference that was passed in, so a deferred sequence is evaluated again on
        /// every retrieval.
        /// </summary>
        private readonly IEnumerable<Type> types;

        //
        // OpcReflectedDataTypeDictionary.Constructor

        public OpcReflectedDataTypeDictionary(
            OpcReflectedDataTypeSystem typeSystem,
            OpcNodeId nodeId,
            OpcName name,
            params Type[] types)
            : this(
                typeSystem,
                nodeId,
                name,
                types.AsEnumerable())
        {
        }
        public OpcReflectedDataTypeDictionary(
            OpcReflectedDataTypeSystem typeSystem,
            OpcNodeId nodeId,
            OpcName name,
            IEnumerable<Type> types) : base(
                typeSystem,
                nodeId,
                name)
        {
            types.AssertParameter(nameof(types));
            this.types = types;
        }

        public OpcReflectedDataTypeDictionary(
            OpcReflectedDataTypeSystem typeSystem,
            OpcNodeId nodeId,
            OpcName name,
            OpcNamespace @namespace,
            params Type[] types)
            : this(
                typeSystem,
                nodeId,
                name,
                @namespace,
                types.AsEnumerable())
        {
        }
        /// <summary>
        /// Same as the constructor above, except that an explicit namespace is passed to the base.
        /// </summary>
        public OpcReflectedDataTypeDictionary(
            OpcReflectedDataTypeSystem typeSystem,
            OpcNodeId nodeId,
            OpcName name,
            OpcNamespace @namespace,
            IEnumerable<Type> types) : base(
                typeSystem,
                nodeId,
                name,
                @namespace)
        {
            types.AssertParameter(nameof(types));
            this.types = types;
        }

        //
        // OpcReflectedDataTypeDictionary.Members

        protected virtual IEnumerable<Type> RetrieveTypes() =>
            this.types.Where(OpcData.IsDataType);

        /// <summary>
        /// Sealed, so derived dictionaries change the set of candidates through RetrieveTypes and
        /// not through the filtering here. Example: with encoding type E and namespace N, a class
        /// whose encodings are (E, M) and (F, N) is skipped, because no single entry matches both;
        /// an enum goes straight to the name check.
        /// </summary>
        protected internal sealed override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(
            IDictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes)
        {
            foreach (var reflectedTypeInfo in base.RetrieveTypesCore(knownTypes))
            {
                yield return reflectedTypeInfo;
            }

            // Read once before the loop, so every candidate is compared against the same encoding
            // type and namespace.
            var encodingType = this.EncodingType;
            var @namespace = this.Namespace;

            foreach (var type in this.RetrieveTypes())
            {
                // Enums skip the encoding check entirely.
                if (!type.IsEnum)
                {
                    var typeEncodings = type.GetEncodings();
                    var findedMatchedEncodings = false;

                    for (var index = 0; index < typeEncodings.Length; ++index)
                    {
                        var typeEncoding = typeEncodings[index];

                        // Both values must match on the same entry, and the first such entry ends
                        // the search.
                        if (typeEncoding.Type == encodingType &&
                            typeEncoding.Namespace == @namespace)
                        {
                            findedMatchedEncodings = true;
                            break;
                        }
                    }

                    if (!findedMatchedEncodings)
                    {
                        continue;
                    }
                }

                var reflectedTypeName = OpcReflectedDataTypeInfo.GetXmlName(type, this);

                // A type whose XML name is already known gets no second info.
                if (knownTypes.ContainsKey(reflectedTypeName))
                {
                    continue;
                }

                // Only types that passed both filters are defined, and each is owned by this
                // dictionary.
                var reflectedType = OpcReflectedDataType.Define(type);
                yield return new OpcReflectedDataTypeInfo(reflectedType, this);
            }
        }
    }
}
