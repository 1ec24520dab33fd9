namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///   Provides the properties and methods to access application-specific OPC UA data type systems.
    /// </summary>
    public abstract partial class OpcDataTypeSystem : IOpcTypeProvider
    {
        /// <summary>
        /// The result of the first lookup is reused as input for the cached lookup. If the consumer
        /// stops after the first item, caching never happens.
        /// </summary>
        private IEnumerable<IList<OpcDataTypeDictionary>> GetDictionaryLists()
        {
            IList<OpcDataTypeDictionary> dataTypeDictionaries = null;

            // Each list is copied under its lock and yielded after the lock is released, so no
            // lock is held while the consumer works on it.
            lock (this._dictionariesLock)
            {
                dataTypeDictionaries = new List<OpcDataTypeDictionary>(this.GetDictionariesCore());
            }
            yield return dataTypeDictionaries;

            lock (this._cachingLock)
            {
                // The cache is filled only once, and only a non-null result marks caching as
                // complete, so a later call retries after a null result.
                if (!this.HasCachingCompleted && this._cachedDictionaries.Count == 0)
                {
                    var dataTypes = this.GetDictionariesCore(dataTypeDictionaries);
                    if (dataTypes != null)
                    {
                        foreach (var enumDataType in dataTypes)
                        {
                            // Null entries and dictionaries that are already cached are skipped,
                            // so the cache holds no duplicates.
                            if (enumDataType != null &&
                                !this._cachedDictionaries.Contains(enumDataType))
                            {
                                this._cachedDictionaries.Add(enumDataType);
                            }
                        }
                        this._hasCachingCompleted = true;
                    }
                }
                dataTypeDictionaries = new List<OpcDataTypeDictionary>(this._cachedDictionaries);
            }
            yield return dataTypeDictionaries;
        }
        private IEnumerable<OpcDataTypeDictionary> GetDictionariesImpl()
        {
            yield break;
        }
    }
}
