/*
 * Gives a data type dictionary's types as two maps in turn. The first is a snapshot copy of the
 * cached types. The second is the retrieved type map, filled from RetrieveTypesCore on first
 * demand and reused afterwards. Subclasses supply their types by overriding RetrieveTypesCore.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Opc.DaldaNix {
    /// <summary>
    ///   Provides an abstract base class for user-defined data type dictionaries.
    /// </summary>
    /// <remarks>
    ///   Deriving from this class defines a custom data type dictionary,
    ///   which can provide one or more custom data types.
    /// </remarks>
    public abstract partial class OpcDataTypeDictionary : IOpcTypeProvider {
        private IEnumerable<Dictionary<XmlQualifiedName, OpcDataTypeInfo>> GetTypeDictionaries() {
            var types = new Dictionary<XmlQualifiedName, OpcDataTypeInfo>();

            lock (this.cachedTypesLock) {
                foreach (var cachedType in this.cachedTypes)
                    types.Add(cachedType.Key, cachedType.Value);

                yield return types;
            }

            lock (this.typesLock) {
                // Retrieval runs only while caching is unfinished and the retrieved map is still
                // empty. The snapshot of cached types is passed in so the override can see what
                // already exists.
                if (!this.HasCachingCompleted &&
                    this.typesByXmlName.Count == 0) {
                    var newTypes = this.RetrieveTypesCore(types);

                    if (newTypes != null) {
                        foreach (var newType in newTypes) {
                            if (newType == null)
                                continue;

                            var newTypeName = newType.XmlName;

                            // When two types share an XmlName, the first one wins and the later
                            // ones are dropped.
                            if (!this.typesByXmlName.ContainsKey(newTypeName))
                                this.typesByXmlName.Add(newTypeName, newType);
                        }

                        // Caching is marked complete whenever the override returns a sequence. The
                        // default empty iterator counts, so retrieval then never runs again.
                        this.cachingCompleted = true;
                    }
                }

                yield return this.typesByXmlName;
            }
        }

        protected virtual IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> types) {
            yield break;
        }
    }
}
