/*
 * Attribute allowed once per field, storing a display name that GetLabel returns unchanged.
 */
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
internal sealed class LabelAttribute : Attribute
{
    private readonly string displayName;

    public LabelAttribute(string displayName)
    {
        this.displayName = displayName;
    }

    public string GetLabel()
    {
        return this.displayName;
    }
}
