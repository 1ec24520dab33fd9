using System.Collections.Generic;

namespace Opc.DaldaNix
{
    internal sealed partial class BinaryDataTypeSystem
    {
        #region Protected Methods

        /// <summary>
        /// Returns the type dictionaries of the base system followed by the standard binary type
        /// dictionaries.
        /// </summary>
        /// <param name="dictionaries">The type dictionaries already known.</param>
        /// <returns>
        /// An enumeration of the type dictionaries retrieved.
        /// </returns>
        protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> dictionaries)
        {
            foreach (OpcDataTypeDictionary dictionary in base.RetrieveDictionariesCore(dictionaries))
            {
                yield return dictionary;
            }

            // The two embedded schema dictionaries always follow the base dictionaries, and are
            // loaded anew on every call.
            yield return this.LoadDictionary(ResourceStringCache.Lookup(414907351));
            yield return this.LoadDictionary(ResourceStringCache.Lookup(414907387));
        }

        #endregion
    }
}
