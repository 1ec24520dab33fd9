/*
 * Collects an enum type's members once, when the collection is built, and hands out their values
 * through EnumValueEnumerator. The values come out in the order reflection returns the fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

internal sealed class EnumTypeCollection<TEnum> : IEnumerable<TEnum>
    where TEnum : new()
{
    private readonly EnumFieldList<TEnum> _values;
    private readonly string _name;

    public EnumTypeCollection()
    {
        // Constructing the collection with a type that is not an enum throws ArgumentException
        // here.
        if (!typeof(TEnum).IsEnum)
        {
            throw new ArgumentException($"The type '{typeof(TEnum).Name}' is not an enumeration type.");
        }

        var values = new EnumFieldList<TEnum>();
        foreach (var field in typeof(TEnum).GetFields())
        {
            // Only the named members have the enum's own type. The public instance field that
            // holds the underlying value has the integer type, so it is skipped.
            if (field.FieldType.IsEnum)
            {
                values.Add(field);
            }
        }

        _values = values;
        _name = typeof(TEnum).Name;
    }

    public EnumFieldList<TEnum> GetEntries() => _values;

    public string GetTypeName() => _name;

    public IEnumerator<TEnum> GetEnumerator()
    {
        return new EnumValueEnumerator<TEnum>(this);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
