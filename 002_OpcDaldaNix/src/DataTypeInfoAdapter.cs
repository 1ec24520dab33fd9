/*
 * Lists a data type's fields lazily, as the caller iterates. The fields from the base
 * implementation come first, followed by each declared field wrapped by CreateFieldInfo.
 */
using System.Collections;
using System.Collections.Generic;
using Opc.DaldaNix;

internal partial class DataTypeInfoAdapter : OpcDataTypeInfo
{
    protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore() => this.EnumerateFields();

    private IEnumerable<OpcDataFieldInfo> EnumerateFields()
    {
        foreach (var inheritedField in GetBaseFields())
        {
            yield return inheritedField;
        }

        var declaredFields = dataType.GetFields();
        for (var i = 0; i < declaredFields.Length; i++)
        {
            var field = declaredFields[i];
            // A null entry in the declared array is skipped rather than wrapped or yielded.
            if (field == null)
                continue;

            yield return CreateFieldInfo(field);
        }
    }

    /// <summary>
    /// The fields that the base type info provides.
    /// </summary>
    private IEnumerable<OpcDataFieldInfo> GetBaseFields() => base.GetFieldsCore();
}
