/*
 * Describes one member of an enum type: its reflected field, its value, and a display name taken
 * from a LabelAttribute or else from the field name. FromValue finds a member by value by
 * searching the enum's fields, and builds its descriptor through the same constructor.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

internal sealed class EnumMemberDescriptor<TEnumeration>
    where TEnumeration : new()
{
    private FieldInfo member;

    private string name;

    private TEnumeration value;

    /// <summary>
    /// Only checks that TEnumeration is an enum. The value is read through reflection.
    /// </summary>
    protected internal EnumMemberDescriptor(FieldInfo field)
    {
        Guard.ThrowIfNullDeep(field, "field", false);

        if (!typeof(TEnumeration).IsEnum)
        {
            throw new ArgumentException("The 'field' is not an enumeration type.");
        }

        this.member = field;

        // The instance passed to GetValue is ignored for the static fields that hold enum members.
        this.value = (TEnumeration)field.GetValue(new TEnumeration());

        var attribute = field.GetCustomAttribute<LabelAttribute>();

        if (attribute != null)
        {
            this.name = StringChecks.Create(attribute.GetLabel());
        }

        // Falls back to the field name when there is no label or when StringChecks.Create yields
        // null.
        this.name = this.name ?? field.Name;
    }

    public FieldInfo GetField()
    {
        return this.member;
    }

    public string FullName
    {
        // For an enum Color with an unlabeled member Red, this gives "Color.Red".
        get { return typeof(TEnumeration).Name + "." + this.Name; }
    }

    public string Name
    {
        get { return this.name; }
    }

    public TEnumeration Value
    {
        get { return this.value; }
    }

    public static EnumMemberDescriptor<TEnumeration> FromValue(TEnumeration value)
    {
        if (!typeof(TEnumeration).IsEnum)
        {
            throw new ArgumentException("The type '" + typeof(TEnumeration).Name + "' is not an enumeration type.");
        }

        // GetFields also returns the instance field that stores the underlying number. Its
        // FieldType is integral, not the enum, so the IsEnum check skips it.
        foreach (var member in typeof(TEnumeration).GetFields())
        {
            if (!member.FieldType.IsEnum)
            {
                continue;
            }

            // Returns the first match. If two names share a value, the result is whichever one
            // reflection lists first. A value no member declares, such as a combination of flags,
            // falls through to null.
            if (object.Equals((TEnumeration)member.GetValue(new TEnumeration()), value))
            {
                return new EnumMemberDescriptor<TEnumeration>(member);
            }
        }

        return null;
    }
}
