/*
 * Yields a structure type's fields lazily, with inherited fields first and then each non-null
 * field of the structure converted to client form, so base fields always come before its own.
 */
using System.Collections.Generic;
using Opc.Ua;
using Opc.DaldaNix;

internal partial class CustomDataTypeInfo : OpcDataTypeInfo
{
    #region Methods
    private IEnumerable<OpcDataFieldInfo> Fields
    {
        get
        {
            foreach (var fieldInfo in this.GetInheritedFields())
            {
                yield return fieldInfo;
            }

            foreach (StructureField field in _structure.GetFields())
            {
                if (field == null)
                    continue;

                yield return this.ConvertToClient(field);
            }
        }
    }
    #endregion
}
