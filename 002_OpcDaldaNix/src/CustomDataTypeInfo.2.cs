/*
 * Lazily yields the base fields, then one field for each non-null builder from the definition;
 * null builders are skipped, so fewer fields than builders can result.
 */
using System.Collections.Generic;
using Opc.DaldaNix;

internal partial class CustomDataTypeInfo : OpcDataTypeInfo
{
    #region Methods

    private IEnumerable<OpcDataFieldInfo> EnumerateFields()
    {
        foreach (var field in this.GetBaseFields()) {
            yield return field;
        }

        var builders = this.definition.GetFieldBuilders();

        for (var i = 0; i < builders.Length; i++) {
            if (builders[i] == null) {
                continue;
            }

            yield return this.CreateField(builders[i]);
        }
    }
    #endregion
}
