using System.Collections.Generic;
using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;

internal partial class BinaryTypeDictionary : OpcDataTypeDictionary, IOpcContainer<TypeDictionary>, IOpcContainer
{
    /// <summary>
    /// Returns the base types followed by the types described by the binary type dictionary.
    /// </summary>
    /// <param name="knownTypes">The types which are already known.</param>
    /// <returns>The data types of this dictionary.</returns>
    internal IEnumerable<OpcDataTypeInfo> RetrieveTypes(IDictionary<OpcNodeId, OpcDataTypeInfo> knownTypes)
    {
        // Base types are yielded before the described types, so consumers meet them first.
        foreach (var baseType in this.RetrieveBaseTypes(knownTypes))
        {
            yield return baseType;
        }

        var describedTypes = this.typeDictionary.Items;
        // Items can be null when the schema declares no types; that yields only the base types.
        if (describedTypes != null)
        {
            foreach (var describedType in describedTypes)
            {
                // Null entries in Items are skipped, not turned into type infos.
                if (describedType != null)
                    yield return this.CreateDataTypeInfo(describedType);
            }
        }
    }
}
