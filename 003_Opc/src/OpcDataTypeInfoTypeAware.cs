/*
 * Lists a type-aware data type's fields: declared fields first, then one created field for each
 * non-null entry of the wrapped type info's field array.
 */
using System;
using System.Collections.Generic;
using Opc.DaldaNix;

internal partial class OpcDataTypeInfoTypeAware : OpcDataTypeInfo
{
    private IEnumerable<OpcDataFieldInfo> EnumerateFields()
    {
        foreach (OpcDataFieldInfo info in this.GetDeclaredFields())
            yield return info;
        var fields = this.typeInfo.GetFields();
        for (Int32 i = 0; i < fields.Length; i++)
        {
            var fieldInfo = fields[i];
            if (fieldInfo != null)
                yield return this.CreateField(fieldInfo);
        }
    }
}
