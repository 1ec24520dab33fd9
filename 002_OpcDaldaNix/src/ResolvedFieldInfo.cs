using System;
using Opc.DaldaNix;

/// <summary>
/// Represents a field of a <see cref="DataTypeInfoAdapter"/>: the field info of the data type
/// dictionary over the reflected field it was resolved from.
/// </summary>
internal sealed class ResolvedFieldInfo : OpcDataFieldInfo
{
    private readonly DataFieldInfoAdapter field;

    public ResolvedFieldInfo(DataFieldInfoAdapter field, OpcDataTypeInfo reflectedType, OpcDataTypeInfo declaringType, OpcDataTypeInfo fieldType, String name)
        : base(reflectedType, declaringType, fieldType, name)
    {
        Guard.NotNull(field, nameof(field));

        this.field = field;
    }

    public override String Documentation => this.field.GetDescription();

    public override OpcMemberLength Length => this.field.Length;

    /// <summary>
    /// The length refers by name to another field that holds the element count.
    /// </summary>
    public override OpcDataFieldInfo LengthField =>
        String.IsNullOrEmpty(this.field.Length?.Name) ? null : this.ReflectedType.GetField(this.field.Length.Name);

    public override OpcMemberSwitch Switch => this.field.Switch;

    /// <summary>
    /// The switch refers by name to another field that controls this field.
    /// </summary>
    public override OpcDataFieldInfo SwitchField =>
        String.IsNullOrEmpty(this.field.Switch?.Name) ? null : this.ReflectedType.GetField(this.field.Switch.Name);

    /// <summary>
    /// Gets the reflected field the info was resolved from.
    /// </summary>
    internal DataFieldInfoAdapter GetField() => this.field;

    public override object GetValue(object instance) => this.field.GetValue(instance);

    public override void SetValue(object instance, object value) => this.field.SetValue(instance, value);
}
