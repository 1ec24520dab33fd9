using System;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides an <see cref="OpcDataTypeSystem" /> implementation to load
    ///     a type system with dictionaries and types based on reflected CLR types.
    /// </summary>
    internal class OpcReflectedDataTypeSystem : OpcDataTypeSystem
    {
        public OpcReflectedDataTypeSystem(OpcNodeId nodeId, OpcName name, OpcEncodingType encodingType)
            : base(nodeId, name, encodingType)
        {
        }

        public OpcReflectedDataTypeSystem(OpcNodeId nodeId, OpcName name, OpcEncodingType encodingType, OpcDataTypeSystem fallbackTypeSystem)
            : base(nodeId, name, encodingType, fallbackTypeSystem)
        {
        }

        /// <summary>
        /// Without an explicit fallback, lookups missing here fall through to the dynamic type
        /// system, so the fallback is never null.
        /// </summary>
        public override OpcTypeSystem<OpcDataTypeInfo> FallbackTypeSystem => base.FallbackTypeSystem ?? OpcDataTypeSystem.Dynamic;

        #region internal OpcDataTypeInfo AddType(OpcReflectedDataType reflectedType);
        internal OpcDataTypeInfo AddType(OpcReflectedDataType reflectedType)
        {
            OpcUaArgumentException.EnsureNotNull(reflectedType, nameof(reflectedType));

            OpcDataTypeInfo dataType = null;

            // Enumerate the following encoding rules to find an associated
            // dictionary by namespace:
            //
            //  1. Assume that the .NET CLR type may be mapped to an OPC UA 
            //     enumeration:
            //
            //     - Query the type ID node ID attribute for the namespace URI.
            //
            //  2. Query the encoding attribute associated with the encoding type 
            //     in the current type system for the namespace URI.
            //
            //  3. Query the underlying .NET CLR type in any other case.

            string namespaceUri = reflectedType.UnderlyingType.Namespace;
            // Enums take their namespace from the type ID node ID; other types take it from the
            // encoding matching this system's encoding type. Either way a null namespace value
            // keeps the CLR namespace.
            if (reflectedType.IsEnum)
            {
                namespaceUri = reflectedType.TypeId.Namespace.Value ?? namespaceUri;
            }
            else
            {
                var encoding = OpcEncoding.Of(this.EncodingType, reflectedType.Encodings);
                if (encoding != null)
                {
                    namespaceUri = encoding.Namespace.Value ?? namespaceUri;
                }
            }

            // Lookup uses the resolved namespace URI, but a new dictionary takes its ID and name
            // from the CLR namespace, so both keys must agree for a later call to find the same
            // dictionary.
            var dictionary = this.GetDictionary(namespaceUri);
            if (dictionary == null)
            {
                // Register a new reflected data type dictionary with the 
                // namespace URI of the data type.
                string id = reflectedType.UnderlyingType.Namespace;
                var ns = reflectedType.TypeId.Namespace;

                dictionary = new OpcReflectedDataTypeDictionary(
                    this,
                    ns.GetId(id),
                    ns.GetName(id),
                    (OpcNamespace)namespaceUri,
                    Array.Empty<Type>());
                this.AddDictionary(dictionary);
            }

            if (dictionary != null)
            {
                // A type already present by node ID or by name is reused, so adding the same
                // reflected type twice yields one entry and returns the existing info.
                dataType = dictionary.GetType(reflectedType.TypeId) ?? dictionary.GetType(reflectedType.Name);
                if (dataType == null)
                {
                    dataType = new OpcReflectedDataTypeInfo(reflectedType, dictionary);
                    dictionary.AddType(dataType);
                }
            }

            // Null only if no dictionary could be obtained; otherwise the registered or existing
            // type info.
            return dataType;
        }
        #endregion

        #region internal OpcDataTypeInfo RemoveType(OpcReflectedDataType reflectedType);
        internal OpcDataTypeInfo RemoveType(OpcReflectedDataType reflectedType)
        {
            OpcUaArgumentException.EnsureNotNull(reflectedType, nameof(reflectedType));

            OpcDataTypeInfo dataType = null;

            // Enumerate the following encoding rules to find an associated
            // dictionary by namespace:
            //
            //  1. Query the encoding attribute associated with the encoding type 
            //     in the current type system for the namespace URI.

            var encoding = OpcEncoding.Of(this.EncodingType, reflectedType.Encodings);
            // Removal resolves the dictionary only through the encoding namespace, never through
            // the enum or CLR namespace rules used when adding, so a type added by those rules may
            // not be found here; null is then returned and nothing changes.
            if (encoding != null)
            {
                var dictionary = this.GetDictionary(encoding.Namespace);
                if (dictionary != null)
                {
                    dataType = dictionary.GetType(reflectedType.TypeId) ?? dictionary.GetType(reflectedType.Name);
                    if (dataType != null)
                    {
                        // Returns the removed info so callers can tell removal from a miss, which
                        // returns null.
                        dictionary.RemoveType(dataType);
                    }
                }
            }

            return dataType;
        }
        #endregion
    }
}
