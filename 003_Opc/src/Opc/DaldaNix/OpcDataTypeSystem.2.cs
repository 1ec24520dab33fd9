using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Manages the available structured data type definitions and identifies named types.
    /// </summary>
    public abstract partial class OpcDataTypeSystem : OpcTypeSystem<OpcDataTypeInfo>
    {
        /// <summary>
        ///     <para>
        ///         Retrieves the instances of all available <see cref="OpcDataTypeDictionary" /> objects.
        ///     </para>
        ///     <para>
        ///         This method is called every time this <see cref="OpcTypeSystem{TTypeInfo}" />
        ///         is trying to resolve an unknown named type.
        ///     </para>
        /// </summary>
        /// <returns>
        ///     The lists of <see cref="OpcDataTypeDictionary" /> instances.
        /// </returns>
        protected IEnumerable<IList<OpcDataTypeDictionary>> RetrieveDictionaries()
        {
            IList<OpcDataTypeDictionary> dictionaries = null;

            lock (dictionariesLock)
            {
                // Copied under the lock and kept in a local so the second stage can hand this
                // same list on to the cached retrieval.
                dictionaries = new List<OpcDataTypeDictionary>(RetrieveDictionariesCore());
            }

            // The copy is yielded after the lock is released, so dictionariesLock is not held
            // while the caller works on this list.
            yield return dictionaries;

            lock (cachedDictionariesLock)
            {
                //
                // important! we need to check again, whether now another thread has cached the dictionaries
                // while this thread was yielding. as otherwise we would overwrite the result there!
                //

                if (!HasCachingCompleted && cachedDictionaries.Count == 0)
                {
                    //
                    // initialize cached dictionaries with uncached retrieval result from yielded loop
                    //

                    var dictionariesRetrieved = RetrieveDictionariesCore(dictionaries);

                    // A null result leaves cachingCompleted false so a later lookup retries the
                    // retrieval.
                    if (dictionariesRetrieved != null)
                    {
                        foreach (var dictionary in dictionariesRetrieved)
                        {
                            if (dictionary == null)
                                continue;

                            // List.Contains keeps each dictionary instance in the cache once, and
                            // nulls are dropped.
                            if (!cachedDictionaries.Contains(dictionary))
                                cachedDictionaries.Add(dictionary);
                        }

                        cachingCompleted = true;
                    }
                }

                // Callers reach the cached list only when the first yielded list did not resolve
                // the name. A copy is taken under the lock and yielded after it.
                dictionaries = new List<OpcDataTypeDictionary>(cachedDictionaries);
            }

            yield return dictionaries;
        }

        /// <summary>
        ///     Enumerates all structured data dictionaries defined in this <see cref="OpcDataTypeSystem" />.
        /// </summary>
        public IEnumerable<OpcDataTypeDictionary> EnumerateDictionaries()
        {
            // Yields nothing as it stands, so callers get an empty sequence.
            yield break;
        }
    }
}
