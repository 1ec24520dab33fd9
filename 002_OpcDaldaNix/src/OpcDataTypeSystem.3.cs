using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a system with all built-in and custom data types.
    /// </summary>
    public abstract partial class OpcDataTypeSystem : OpcTypeSystem<OpcDataTypeInfo>
    {
        #region Public Methods
        /// <summary>
        /// Retrieves the lists with the included dictionaries.
        /// </summary>
        /// <returns>
        /// An enumeration of <see cref="IList{T}"/> objects representing the
        /// included dictionaries.
        /// </returns>
        public override IEnumerable<IList<OpcDataTypeDictionary>> EnumerateDictionaries()
        {
            // Kept outside the first lock so the same list can be handed to
            // RetrieveDictionariesCore during caching.
            IList<OpcDataTypeDictionary> dictionaries = null;

            // Lock the collection of type dictionaries so that no other thread
            // can change it while it is copied.
            lock (dictionariesLock)
            {
                dictionaries = new List<OpcDataTypeDictionary>(RetrieveDictionariesCore());
            }

            // The copy is yielded after the lock is released, so no lock is held while the
            // caller works on this item.
            yield return dictionaries;

            lock (cacheLock)
            {
                // Caching runs at most once: skipped after a completed pass or when cacheEntries
                // is already filled.
                if (!HasCachingCompleted && cacheEntries.Count == 0)
                {
                    // Passing the existing dictionaries lets overrides avoid returning
                    // dictionaries already included.
                    var retrievedDictionaries = RetrieveDictionariesCore(dictionaries);

                    if (retrievedDictionaries != null)
                    {
                        foreach (var retrievedDictionary in retrievedDictionaries)
                        {
                            if (retrievedDictionary == null)
                                continue;

                            // Contains keeps each dictionary instance in the cache only once.
                            if (!cacheEntries.Contains(retrievedDictionary))
                                cacheEntries.Add(retrievedDictionary);
                        }

                        // Marked complete only after a non-null result; a null result lets a later
                        // call try again.
                        cachingCompleted = true;
                    }
                }

                // A copy of the cache list is taken under the lock and yielded after it.
                dictionaries = new List<OpcDataTypeDictionary>(cacheEntries);
            }

            yield return dictionaries;
        }
        #endregion

        #region Methods-To-Be-Implemented
        /// <summary>
        /// Retrieves additional data type dictionaries for the system.
        /// </summary>
        /// <param name="dictionaries">
        /// The dictionaries already included in the system.
        /// </param>
        /// <returns>
        /// An enumeration of <see cref="OpcDataTypeDictionary"/> objects; by
        /// default an empty enumeration.
        /// </returns>
        protected virtual IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> dictionaries)
        {
            yield break;
        }
        #endregion

        private sealed partial class DefaultDataTypeSystem : OpcDataTypeSystem
        {
            /// <summary>
            /// Retrieves the data type dictionary of the system.
            /// </summary>
            /// <param name="dictionaries">
            /// The dictionaries already included in the system.
            /// </param>
            /// <returns>
            /// An enumeration with the <see cref="OpcDataTypeDictionary"/> of
            /// the system.
            /// </returns>
            protected override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> dictionaries)
            {
                // The system always supplies exactly one dictionary, the binary schema for
                // dictionaryName, ignoring the existing ones.
                yield return OpcDataTypeDictionary.OpcBinarySchema(this, dictionaryName);
            }
        }
    }
}
