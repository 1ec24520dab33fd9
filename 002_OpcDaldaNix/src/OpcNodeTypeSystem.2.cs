using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a type system which provides access to node type information.
    /// </summary>
    public abstract partial class OpcNodeTypeSystem : OpcTypeSystem<OpcNodeTypeInfo>
    {
        #region Methods

        /// <summary>
        /// Yields a snapshot of the head types and afterwards the cached types. The cache is
        /// restored through <see cref="RetrieveTypesCore"/> when caching has not completed yet
        /// and the cache is empty.
        /// </summary>
        private IEnumerable<Dictionary<OpcNodeId, OpcNodeTypeInfo>> RetrieveCache()
        {
            // The same dictionary is yielded first and then handed to RetrieveTypesCore, so a
            // caller that edits the snapshot before resuming changes what the restore sees.
            var dictionary = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();

            // The head lock is held across the yield and stays taken until the caller asks for the
            // next item or disposes the enumerator.
            lock (this.headSyncLock)
            {
                foreach (var pair in this.headObjects)
                    dictionary.Add(pair.Key, pair.Value);

                yield return dictionary;
            }

            lock (this.syncLock)
            {
                // Restoration runs only while caching is incomplete and nothing is cached, so a
                // partly filled cache is never topped up here.
                if (this.HasCachingCompleted is false && 
                    this.cachedTypes.Count is 0)
                {
                    var types = this.RetrieveTypesCore(dictionary);

                    if (types != null)
                    {
                        foreach (var type in types)
                        {
                            // Null entries from RetrieveTypesCore are skipped, and duplicate type
                            // ids keep the first type seen instead of throwing.
                            if (type is null)
                                continue;

                            var typeId = type.TypeId;

                            if (this.cachedTypes.ContainsKey(typeId) is false)
                                this.cachedTypes.Add(typeId, type);
                        }

                        // This is set only when RetrieveTypesCore returns a non-null sequence,
                        // even if that sequence was empty.
                        this.lastCacheRestoration = true;
                    }
                }

                // The live cached dictionary is yielded, not a copy, while the sync lock is still
                // held.
                yield return this.cachedTypes;
            }
        }

        /// <summary>
        /// Retrieves the types used to restore the cache. By default no types are provided.
        /// </summary>
        /// <param name="cache">A snapshot of the head types.</param>
        /// <returns>The types used to restore the cache.</returns>
        protected virtual IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> cache)
        {
            // The default yields an empty sequence, which still counts as a completed restoration
            // in RetrieveCache.
            yield break;
        }

        #endregion
    }
}
