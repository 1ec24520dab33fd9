using System.Collections.Generic;
using Opc.DaldaNix;

/// <summary>
/// Represents the OPC data type system of the standard types.
/// </summary>
internal sealed partial class StandardDataTypeSystem : OpcDataTypeSystem
{
    /// <summary>
    /// Returns the known dictionaries followed by the dictionaries of the OPC standard types.
    /// </summary>
    /// <param name="dictionaries">The dictionaries which already exist.</param>
    /// <returns>The data type dictionaries of this data type system.</returns>
    internal IEnumerable<OpcDataTypeDictionary> GetDataTypeDictionaries(IEnumerable<OpcDataTypeDictionary> dictionaries)
    {
        // Known dictionaries come first, ahead of the two standard dictionaries.
        foreach (var knownDictionary in this.GetKnownDictionaries(dictionaries))
        {
            yield return knownDictionary;
        }

        // Loaded on each enumeration, in this fixed order; nothing here caches them.
        yield return this.LoadDataTypeDictionary("StandardTypes");
        yield return this.LoadDataTypeDictionary("Opc.Ua.Types");
    }
}
