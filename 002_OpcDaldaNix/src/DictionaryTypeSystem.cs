using System.Collections.Generic;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class DictionaryTypeSystem : OpcDataTypeSystem {

    /// <summary>
    /// Enumerates the dictionaries in this data type system.
    /// </summary>
    /// <param name="client">The source of the dictionaries to enumerate.</param>
    /// <returns>A sequence containing all dictionaries in this data type system.</returns>
    internal IEnumerable<OpcDataTypeDictionary> EnumerateDictionaries(OpcClient client) {
        // Dictionaries from the client come first; the two fixed dictionaries always follow,
        // whatever the client returned.
        foreach (var dictionary in this.a(client)) {
            yield return dictionary;
        }

        // Both fixed dictionaries are returned even when the client yields none.
        yield return this.fch(LookupStrings.a(925575695));
        yield return this.fch(LookupStrings.a(925575715));
    }
}
