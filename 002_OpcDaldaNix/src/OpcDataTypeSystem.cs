using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    ///   Provides an abstract base class for providing user-defined OPC UA data type dictionaries.
    /// </summary>
    /// <remarks>
    ///   Deriving from this class defines a custom data type system,
    ///   which can provide one or more custom data type dictionaries.
    /// </remarks>
    public abstract partial class OpcDataTypeSystem : OpcTypeSystem<OpcDataTypeInfo> {
        /// <summary>
        /// Yields the current dictionaries first, then the cached list. Each list is copied under
        /// its lock and yielded after the lock is released, so no lock is held while the consumer
        /// works on it.
        /// </summary>
        private IEnumerable<IList<OpcDataTypeDictionary>> GetDictionaryLists() {
            IList<OpcDataTypeDictionary> dictionaries = null;

            lock (this.m_stateLock) {
                dictionaries = new List<OpcDataTypeDictionary>(this.RetrieveDictionariesCore());
            }

            yield return dictionaries;

            // Retrieval runs once, while the cache is empty, and receives the list from the first
            // step.
            lock (this.m_cachingLock) {
                if (!this.HasCachingCompleted &&
                    this.m_cachedDictionaries.Count == 0) {
                    var newDictionaries = this.RetrieveDictionariesCore(dictionaries);

                    if (newDictionaries != null) {
                        foreach (var newDictionary in newDictionaries) {
                            // Null entries and dictionaries already present are skipped, so the
                            // cache holds each instance once.
                            if (newDictionary == null ||
                                this.m_cachedDictionaries.Contains(newDictionary))
                                continue;

                            this.m_cachedDictionaries.Add(newDictionary);
                        }

                        // Set only when the override returned a non-null sequence, so a null
                        // result allows retrying on a later call.
                        this.m_cachingCompleted = true;
                    }
                }

                dictionaries = new List<OpcDataTypeDictionary>(this.m_cachedDictionaries);
            }

            yield return dictionaries;
        }

        protected virtual IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> dictionaries) {
            yield break;
        }
    }
}
