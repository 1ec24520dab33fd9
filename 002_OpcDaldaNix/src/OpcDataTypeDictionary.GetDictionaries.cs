/*
 * Lazily yields two type lookups: first a copy of the types registered by XML name, made under
 * typesLock, then the cached types. Because this is an iterator, the cache is filled from
 * RetrieveTypesCore, at most once and only when a caller reads past the first dictionary.
 */
namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using System.Xml;

    public abstract partial class OpcDataTypeDictionary : IOpcTypeProvider
    {
        private IEnumerable<Dictionary<XmlQualifiedName, OpcDataTypeInfo>> GetDictionaries()
        {
            var dataTypeDict = new Dictionary<XmlQualifiedName, OpcDataTypeInfo>();

            // The yield sits inside the lock, so typesLock stays held while the caller works on
            // the first dictionary, until it advances or disposes the iterator.
            lock (this.typesLock)
            {
                foreach (var pair in this.typesByXmlName)
                {
                    dataTypeDict.Add(pair.Key, pair.Value);
                }
                yield return dataTypeDict;
            }

            lock (this.cachedTypesLock)
            {
                // Caching is tried only while it is unfinished and the cache is empty; a null
                // result leaves cachingCompleted false, so the next enumeration tries again.
                if (!this.HasCachingCompleted && this.cachedTypes.Count == 0)
                {
                    var dataTypes = this.RetrieveTypesCore(dataTypeDict);
                    if (dataTypes != null)
                    {
                        foreach (var enumDataType in dataTypes)
                        {
                            if (enumDataType != null)
                            {
                                var dataTypeName = enumDataType.XmlName;
                                // When types share an XML name, only the first is kept.
                                if (!this.cachedTypes.ContainsKey(dataTypeName))
                                {
                                    this.cachedTypes.Add(dataTypeName, enumDataType);
                                }
                            }
                        }
                        this.cachingCompleted = true;
                    }
                }
                // The live cachedTypes dictionary is yielded, not a copy.
                yield return this.cachedTypes;
            }
        }

        /// <summary>
        /// Yields an empty sequence.
        /// </summary>
        private IEnumerable<OpcDataTypeInfo> GetEmptyTypes()
        {
            yield break;
        }
    }
}
