using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The values of an enum in field order.
/// </summary>
internal sealed class EnumFieldList<TEnum> : List<EnumFieldEntry<TEnum>>
    where TEnum : new()
{
    /// <summary>
    /// Adds the value of a constant field of the enum.
    /// </summary>
    public void Add(FieldInfo field)
    {
        Add(new EnumFieldEntry<TEnum>((TEnum)field.GetValue(null)));
    }
}
