using System.Collections.Generic;
using System.Xml;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Manages the available structured data type definitions in an XML dictionary.
    /// </summary>
    public abstract partial class OpcDataTypeDictionary : IOpcTypeProvider
    {
        /// <summary>
        ///     <para>
        ///         Retrieves all structured data types defined in this <see cref="OpcDataTypeDictionary" />.
        ///     </para>
        ///     <para>
        ///         This method is called every time this calls is trying to resolve resolve an unknown structured data
        ///         type.
        ///     </para>
        /// </summary>
        /// <returns>
        ///     The table of <see cref="OpcDataTypeInfo" /> instances defined in this <see cref="OpcDataTypeDictionary" />
        ///     identified by their XML qualied name <see cref="OpcDataTypeInfo.XmlName" />.
        /// </returns>
        protected IEnumerable<Dictionary<XmlQualifiedName, OpcDataTypeInfo>> RetrieveDictionaries()
        {
            // The copy is taken under the lock so the first yielded table stays stable while the
            // caller searches it, even if knownTypes changes afterwards.
            var types = new Dictionary<XmlQualifiedName, OpcDataTypeInfo>();

            lock (knownTypesLock)
            {
                foreach (var kvp in knownTypes)
                    types.Add(kvp.Key, kvp.Value);

                // The lock is held across this yield, so a caller that keeps enumerating or leaves
                // the enumerator undisposed keeps knownTypesLock taken until it moves on or
                // disposes.
                yield return types;
            }

            lock (cachedTypesLock)
            {
                //
                // important! after the yield, we check whether a cache is available once again
                // because it might have been initialized in the meantime.
                //

                if (!HasCachingCompleted && cachedTypes.Count == 0)
                {
                    // Known types are passed in so the retrieval can build on them; this runs only
                    // when the caller asked for a second table, meaning the first did not resolve
                    // the type.
                    var typesData = RetrieveTypesCore(types);

                    if (typesData != null)
                    {
                        foreach (var type in typesData)
                        {
                            // Null entries are skipped and the first definition of a duplicate XML
                            // name wins, because Dictionary.Add would throw on a repeated key.
                            if (type == null)
                                continue;

                            var name = type.XmlName;

                            if (!cachedTypes.ContainsKey(name))
                                cachedTypes.Add(name, type);
                        }

                        // Caching is marked complete only when retrieval returned a sequence; a
                        // null result leaves it open so the next lookup tries again.
                        cachingCompleted = true;
                    }
                }

                // Yielded under cachedTypesLock, so readers of cachedTypes and the filling step
                // never overlap while this enumerator is suspended here.
                yield return cachedTypes;
            }
        }

        /// <summary>
        ///     Enumerates all structured data type definition in this <see cref="OpcDataTypeDictionary" />.
        /// </summary>
        public IEnumerable<OpcDataTypeInfo> EnumerateTypes()
        {
            // Yields nothing as it stands, so callers get an empty sequence.
            yield break;
        }
    }
}
