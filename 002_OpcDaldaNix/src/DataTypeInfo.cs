/*
 * Yields field descriptors for a data type: first every item from this.Q(), then entries built
 * from the held definition when it is a structure or an enum. A union structure gets one extra
 * leading entry from the type system, and its fields carry 1-based positions.
 */
using System.Collections.Generic;
using Opc.DaldaNix;

internal sealed partial class DataTypeInfo : OpcDataTypeInfo, IOpcContainer<Opc.Ua.v104.DataTypeDefinition>, IOpcContainer {

    private IEnumerable<OpcDataFieldInfo> EnumerateFields() {

        foreach (OpcDataFieldInfo item in this.Q()) {
            yield return item;
        }

        if (this.ece is Opc.Ua.v104.StructureDefinition structureDefinition) {

            var fields = structureDefinition.Fields;

            if (fields == null) {
                yield break;
            }

            bool isUnion = this.IsUnion;

            if (isUnion) {
                yield return this.TypeDictionary.TypeSystem.Q((OpcDataTypeInfo)this);
            }

            for (int i = 0; i < fields.Count; i++) {

                Opc.Ua.v104.StructureField structureField = fields[i];

                if (structureField == null) {
                    continue;
                }

                // Union fields pass their position plus one, so the first field is 1 after the
                // leading entry; non-union fields pass -1. Null entries are skipped but still use
                // up an index.
                yield return this.UsJBQ(structureField, isUnion ? (i + 1) : (-1));

            }

            yield break;

        }

        if (this.ece is Opc.Ua.v104.EnumDefinition enumDefinition) {

            var fields = enumDefinition.Fields;

            if (fields == null) {
                yield break;
            }

            for (int j = 0; j < fields.Count; j++) {

                Opc.Ua.EnumField enumField = fields[j];

                if (enumField == null) {
                    continue;
                }

                yield return this.UsJBQ(enumField);

            }

        }

    }

}
