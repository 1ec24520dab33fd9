/*
 * Builds a data type's field list lazily in three stages: the base class's fields, then the base
 * type's fields re-exported for this type, and finally this type's own definition fields converted
 * into node-type fields.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    partial class OpcNodeSet
    {
        private sealed partial class DataTypeInfo : OpcDataTypeInfo, IOpcContainer, IOpcContainer<Opc.Ua.UADataTypeDefinition>
        {
            protected override IEnumerable<OpcDataFieldInfo> RetrieveFields()
            {
                foreach (var inheritedField in base.RetrieveFields())
                {
                    yield return inheritedField;
                }

                // Inherited fields are copied only when the base type is a data type info, and
                // each one is re-exported against this type.
                if (this.BaseType is OpcDataTypeInfo baseType)
                {
                    var baseFields = baseType.GetFields();

                    for (var i = 0; i < baseFields.Length; i++)
                    {
                        if (baseFields[i] is OpcDataFieldInfo field)
                        {
                            yield return field.RetrieveExport(this);
                            continue;
                        }
                    }
                }

                var fieldCollection = this.info.GetDefinition().Fields;

                // A definition whose field list is null contributes no fields of its own.
                if (fieldCollection != null)
                {
                    for (var i = 0; i < fieldCollection.Count; i++)
                    {
                        // Entries that are not definition fields are skipped without error.
                        if (fieldCollection[i] is Opc.Ua.DataTypeDefinitionField field)
                        {
                            yield return this.RetrieveNodeTypeField(field);
                            continue;
                        }
                    }
                }
            }
        }
    }
}
