/*
 * CacheTypes is an iterator that yields two dictionaries in turn. The first is a copy of
 * knownTypes taken under knownTypesLock. The second is cachedTypes, filled once from
 * RetrieveTypesCore under cachedTypesLock. Because each yield sits inside its lock, the caller
 * reads each dictionary while the matching lock is still held.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public abstract partial class OpcNodeTypeSystem : OpcTypeSystem<OpcNodeTypeInfo>
    {
        private IEnumerable<Dictionary<OpcNodeId, OpcNodeTypeInfo>> CacheTypes()
        {
            var snapshot = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();

            lock (this.knownTypesLock)
            {
                foreach (var current in this.knownTypes)
                {
                    snapshot.Add(current.Key, current.Value);
                }

                // The lock stays held until the caller advances or disposes the enumerator, so the
                // snapshot reflects knownTypes at copy time.
                yield return snapshot;
            }

            lock (this.cachedTypesLock)
            {
                // Retrieval runs only while caching is incomplete and the cache is empty. If
                // RetrieveTypesCore returns null, cachingCompleted stays false and a later
                // enumeration retries.
                if (!this.HasCachingCompleted && this.cachedTypes.Count == 0)
                {
                    var retrievedTypes = this.RetrieveTypesCore(snapshot);
                    if (retrievedTypes != null)
                    {
                        foreach (var retrievedType in retrievedTypes)
                        {
                            if (retrievedType != null)
                            {
                                var retrievedTypeId = retrievedType.TypeId;
                                // When TypeIds repeat, the first retrieved entry is kept and later
                                // ones are ignored.
                                if (!this.cachedTypes.ContainsKey(retrievedTypeId))
                                {
                                    this.cachedTypes.Add(retrievedTypeId, retrievedType);
                                }
                            }
                        }

                        this.cachingCompleted = true;
                    }
                }

                yield return this.cachedTypes;
            }
        }

        private IEnumerable<OpcNodeTypeInfo> CacheTypes(OpcNodeId typeId)
        {
            yield break;
        }
    }
}
