/*
 * Builds the lists of data type dictionaries that a type system hands out in two stages.
 * DictionaryListSequence first yields a copy of freshly retrieved dictionaries taken under
 * retrieveLock. It then, under cacheLock, fills the shared m_dictionaries cache from a second
 * retrieval that receives the first list, and yields a copy of that cache.
 * SingleDictionarySequence yields nothing, and DefaultDictionarySequence yields one dictionary
 * made from dictionaryInfo.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public abstract partial class OpcDataTypeSystem : OpcTypeSystem<OpcDataTypeInfo>
    {
        /// <summary>
        /// This is a lazy iterator, so the cache step after the first yield runs only if the caller
        /// asks for a second list.
        /// </summary>
        private IEnumerable<IList<OpcDataTypeDictionary>> DictionaryListSequence()
        {
            IList<OpcDataTypeDictionary> dictionaries1 = null;

            lock (retrieveLock)
            {
                dictionaries1 = new List<OpcDataTypeDictionary>(RetrieveDictionariesCore());
            }

            // The copy is yielded after the lock is released, so retrieveLock is not held while
            // the caller works on it.
            yield return dictionaries1;

            lock (cacheLock)
            {
                // The cache is filled only while caching has not completed and the cache is empty;
                // nulls and dictionaries already present are skipped.
                if (!HasCachingCompleted && m_dictionaries.Count == 0)
                {
                    var dictionaries2 = RetrieveDictionariesCore(dictionaries1);

                    if (dictionaries2 != null)
                    {
                        foreach (var currentDictionary in dictionaries2)
                        {
                            if (currentDictionary != null && !m_dictionaries.Contains(currentDictionary))
                            {
                                m_dictionaries.Add(currentDictionary);
                            }
                        }

                        // Completion is set only when the second retrieval returned a list, so a
                        // null result leaves a later enumeration free to try again.
                        isCachingCompleted = true;
                    }
                }

                // The copy is taken inside the lock, so the yielded list does not change when
                // m_dictionaries does later.
                dictionaries1 = new List<OpcDataTypeDictionary>(m_dictionaries);
            }

            yield return dictionaries1;
        }

        private IEnumerable<OpcDataTypeDictionary> SingleDictionarySequence(IList<OpcDataTypeDictionary> dictionaries)
        {
            // Yields no items, whatever list is passed in.
            yield break;
        }


        private sealed partial class DefaultDataTypeSystem : OpcDataTypeSystem
        {
            private IEnumerable<OpcDataTypeDictionary> DefaultDictionarySequence(IList<OpcDataTypeDictionary> dictionaries)
            {
                // A new dictionary is created on each enumeration.
                yield return OpcDataTypeDictionary.Create(this, dictionaryInfo);
            }
        }
    }
}
