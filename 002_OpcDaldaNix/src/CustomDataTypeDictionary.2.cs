/*
 * Lazily lists a dictionary's data types: first those FindDataTypes yields from the known types,
 * then one new entry for each non-null element of Items.
 */
using System.Collections.Generic;
using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;

internal partial class CustomDataTypeDictionary : OpcDataTypeDictionary, IOpcContainer<TypeDictionary>, IOpcContainer
{
    #region Methods

    private IEnumerable<OpcDataTypeInfo> EnumerateDataTypes(IEnumerable<OpcDataTypeInfo> knownDataTypes)
    {
        foreach (var field in this.FindDataTypes(knownDataTypes)) {
            yield return field;
        }

        var items = this.dictionary.Items;

        // A null Items array ends the sequence after the found types.
        if (items == null) {
            yield break;
        }

        for (var i = 0; i < items.Length; i++) {
            if (items[i] == null) {
                continue;
            }

            yield return this.CreateDataTypeInfo(items[i]);
        }
    }
    #endregion
}
