/*
 * Builds a data type dictionary from a given set of CLR types. It first yields the entries its
 * base class produces, then one reflected type info for each accepted type. A type is accepted
 * only if OpcData.IsDataType accepts it, it is an enum or has an encoding matching this
 * dictionary's encoding type and namespace, and its XML name is not already among the known types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataTypeDictionary : OpcDataTypeDictionary
    {
        /// <summary>
        /// Stored as passed. A params array is wrapped by AsEnumerable, so the sequence is filtered
        /// again each time RetrieveTypes runs.
        /// </summary>
        private readonly IEnumerable<Type> types;

        public OpcReflectedDataTypeDictionary(OpcReflectedDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, params Type[] types) : this(typeSystem, nodeId, name, types.AsEnumerable())
        {
        }

        public OpcReflectedDataTypeDictionary(OpcReflectedDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, IEnumerable<Type> types) : base(typeSystem, nodeId, name)
        {
            Debug.Requires(types, nameof(types));

            this.types = types;
        }

        public OpcReflectedDataTypeDictionary(OpcReflectedDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace, params Type[] types) : this(typeSystem, nodeId, name, @namespace, types.AsEnumerable())
        {
        }

        public OpcReflectedDataTypeDictionary(OpcReflectedDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace, IEnumerable<Type> types) : base(typeSystem, nodeId, name, @namespace)
        {
            Debug.Requires(types, nameof(types));

            this.types = types;
        }

        protected virtual IEnumerable<Type> RetrieveTypes()
        {
            return this.types.Where(type => OpcData.IsDataType(type));
        }

        /// <summary>
        /// An iterator: nothing runs until the caller enumerates it, and the base class entries
        /// come before the reflected ones.
        /// </summary>
        protected internal sealed override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes)
        {
            foreach (var definedType in base.RetrieveTypesCore(knownTypes))
            {
                yield return definedType;
            }

            var encodingType = this.EncodingType;
            var encodingNamespace = this.Namespace;

            foreach (var reflectedType in this.RetrieveTypes())
            {
                // Enums skip the encoding check. Any other type is left out unless one of its
                // encodings has both the same type and the same namespace as this dictionary.
                if (!reflectedType.IsEnum)
                {
                    var encodings = reflectedType.GetEncodings();
                    var encoding = default(OpcEncoding);

                    foreach (var currentEncoding in encodings)
                    {
                        if (currentEncoding.Type == encodingType &&
                            currentEncoding.Namespace == encodingNamespace)
                        {
                            encoding = currentEncoding;
                            break;
                        }
                    }

                    if (encoding == null)
                    {
                        continue;
                    }
                }

                var typeName = OpcReflectedDataTypeInfo.GetXmlName(reflectedType, this);

                // knownTypes is only read here, so a type already known under this XML name is not
                // defined again.
                if (knownTypes.ContainsKey(typeName))
                {
                    continue;
                }

                var type = OpcReflectedDataType.Define(reflectedType);

                yield return new OpcReflectedDataTypeInfo(type, this);
            }
        }
    }
}
