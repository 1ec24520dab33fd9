using System.Collections;
using System.Collections.Generic;
using Opc.DaldaNix;

internal partial class DataTypeInfoAdapter : OpcDataTypeInfo
{
    protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore() => this.EnumerateFields();

    /// <summary>
    /// Iterator: neither the base fields nor GetFields are read until enumeration starts.
    /// </summary>
    private IEnumerable<OpcDataFieldInfo> EnumerateFields()
    {
        // Inherited fields come before declared ones, so base fields keep earlier positions.
        foreach (var inheritedField in base.GetFieldsCore())
        {
            yield return inheritedField;
        }

        var declaredFields = this.dataType.GetFields();
        for (var i = 0; i < declaredFields.Length; i++)
        {
            var field = declaredFields[i];
            // Null entries are skipped rather than passed to CreateFieldInfo.
            if (field == null)
                continue;

            yield return CreateFieldInfo(field);
        }
    }
}
