using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a cached view of the OPC UA type system.
    /// </summary>
    public abstract partial class OpcNodeTypeSystem : OpcTypeSystem<OpcNodeTypeInfo>
    {
        #region Properties

        /// <summary>
        /// Gets an enumeration of all loaded structure type information.
        /// </summary>
        /// <value>
        /// The <see cref="IEnumerable{OpcNodeTypeInfo}"/> that represents the collection of loaded 
        /// structure type information.
        /// </value>
        protected virtual IEnumerable<OpcNodeTypeInfo> TypeEntries
        {
            // The base implementation yields nothing, so a caller sees an empty enumeration unless
            // a derived type overrides it.
            get { yield break; }
        }

        /// <summary>
        /// Gets an enumeration of all type information.
        /// </summary>
        /// <value>
        /// The <see cref="IEnumerable{Dictionary}"/> that represents the collection of type
        /// information.
        /// </value>
        protected override IEnumerable<Dictionary<OpcNodeId, OpcNodeTypeInfo>> GetTypeEntries()
        {
            // A fresh dictionary holds a snapshot of the cache, so callers never iterate the
            // shared cached dictionary while it is locked by others.
            var typeEntries = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();

            lock (m_cacheLock)
            {
                // synchronously copy all cached type entries here; those entries are present
                // immediately and do not require any additional overhead
                foreach (var loadedTypeEntry in m_cachedTypeEntries)
                {
                    typeEntries.Add(loadedTypeEntry.Key, loadedTypeEntry.Value);
                }
                // This yield happens inside the lock; because this is an iterator, the cache lock
                // stays held until the consumer asks for the next element or disposes the
                // enumerator.
                yield return typeEntries;
            }

            // The load lock is taken only after the cache lock has been released, so the two locks
            // are never held together here.
            lock (m_loadTypesLock)
            {
                // check whether all available type information has been retrieved before
                // attempting to call RetrieveTypesCore; thereafter the result is cached for
                // future use and the cache state flag is set respectively
                if (!this.HasCachingCompleted && m_loadedTypeEntries.Count == 0)
                {
                    // attempt calling the RetrieveTypesCore implementation
                    var typeEntriesAsync = this.RetrieveTypesCore(typeEntries);
                    // A null result leaves the completion flag unset, so a later enumeration will
                    // try the retrieval again.
                    if (typeEntriesAsync != null)
                    {
                        // handle the result type by iterating the result synchronously
                        foreach (var typeEntryAsync in typeEntriesAsync)
                        {
                            // Null entries from the retrieval are skipped rather than stored.
                            if (typeEntryAsync == null)
                            {
                                continue;
                            }
                            var typeEntryId = typeEntryAsync.TypeId;
                            // Duplicate type ids keep the first entry seen; later entries with the
                            // same id are ignored instead of throwing.
                            if (!m_loadedTypeEntries.ContainsKey(typeEntryId))
                            {
                                m_loadedTypeEntries.Add(typeEntryId, typeEntryAsync);
                            }
                        }
                        // The flag is set even when the retrieval yielded no entries, so an empty
                        // result is not retried.
                        m_hasCachingCompleted = true;
                    }
                }

                // return all loaded type entries here
                yield return m_loadedTypeEntries;
            }
        }
        #endregion
    }
}
