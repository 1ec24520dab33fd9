using System.Collections.Generic;
using System.Xml;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the base of a dictionary of OPC data types.
    /// </summary>
    public abstract partial class OpcDataTypeDictionary : IOpcTypeProvider
    {
        #region IOpcTypeProvider Methods
        /// <summary>
        /// Retrieves the dictionaries with the included type entries.
        /// </summary>
        /// <returns>
        /// An enumeration of <see cref="Dictionary{TKey, TValue}"/> objects
        /// representing the dictionaries with the included type entries.
        /// </returns>
        private protected IEnumerable<Dictionary<XmlQualifiedName, OpcDataTypeInfo>> EnumerateTypes()
        {
            // The first dictionary yielded is a fresh copy, so callers can iterate it after the
            // lock is released without racing writers of typeEntries.
            var types = new Dictionary<XmlQualifiedName, OpcDataTypeInfo>();

            // Lock the collection of type entries so that no other thread can
            // read at the same time.
            lock (cache)
            {
                foreach (var entry in typeEntries)
                    types.Add(entry.Key, entry.Value);

                // Yielding inside the lock keeps cache locked until the caller advances or
                // disposes the iterator; a caller that stops after the first item holds no lock
                // only once it disposes the enumerator.
                yield return types;
            }

            lock (cacheLock)
            {
                // Caching runs at most once: it is skipped after a completed pass and also
                // whenever cacheEntries already holds entries.
                if (!HasCachingCompleted && cacheEntries.Count == 0)
                {
                    // Derived types receive the explicit entries so they can build on or skip
                    // types already known.
                    var retrievedTypes = RetrieveTypesCore(types);

                    if (retrievedTypes != null)
                    {
                        foreach (var retrievedType in retrievedTypes)
                        {
                            if (retrievedType == null)
                                continue;

                            var xmlName = retrievedType.XmlName;
                            // Duplicate XML names are ignored; the first retrieved entry for a
                            // name wins.
                            if (!cacheEntries.ContainsKey(xmlName))
                                cacheEntries.Add(xmlName, retrievedType);
                        }

                        // Set only when RetrieveTypesCore returned a non-null enumeration, so a
                        // null result leaves caching open for a later call.
                        cachingCompleted = true;
                    }
                }

                yield return cacheEntries;
            }
        }
        #endregion

        #region Methods-To-Be-Implemented
        /// <summary>
        /// Retrieves additional type entries for the dictionary.
        /// </summary>
        /// <param name="types">
        /// The type entries already included in the dictionary.
        /// </param>
        /// <returns>
        /// An enumeration of <see cref="OpcDataTypeInfo"/> objects; by default
        /// an empty enumeration.
        /// </returns>
        protected virtual IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> types)
        {
            yield break;
        }
        #endregion

        private sealed partial class CompositeDataTypeDictionary : OpcDataTypeDictionary
        {
            protected override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> types)
            {
                // Base types come first so that, under the first-wins rule above, they take
                // precedence over same-named source types.
                foreach (var type in EnumerateBaseTypes(types))
                    yield return type;

                // Copied to a local so the null check and the loop see the same collection.
                var sources = sourceTypes;

                if (sources != null)
                {
                    foreach (var source in sources)
                    {
                        if (source != null)
                            yield return CreateTypeInfo(source);
                    }
                }
            }
        }
    }
}
