using System.Collections.Generic;
using Opc.Ua;
using Opc.DaldaNix;

internal sealed partial class StructureTypeInfo : OpcDataTypeInfo, IOpcContainer<UADataTypeDefinition>, IOpcContainer {

    /// <summary>
    /// Enumerates the fields in this data type.
    /// </summary>
    /// <returns>A sequence containing all field definitions in this data type.</returns>
    internal IEnumerable<OpcDataFieldInfo> EnumerateFields() {
        // Entries from a() come first, before this type's own field definitions.
        foreach (var field in this.a()) {
            yield return field;
        }

        var fields = this.ebi.Fields;

        // A null field list yields nothing more, and null entries are skipped rather than mapped.
        if (fields != null) {
            for (int index = 0; index < fields.Count; index++) {
                var fieldDefinition = fields[index];

                if (fieldDefinition == null) {
                    continue;
                }

                yield return this.XbsIYa(fieldDefinition);
            }
        }
    }
}
