/// <summary>
/// One named value of an enum, as the enum lists and binding lists hold it.
/// </summary>
internal sealed class EnumFieldEntry<TEnum>
    where TEnum : new()
{
    public EnumFieldEntry(TEnum value)
    {
        Value = value;
    }

    public TEnum Value { get; }

    public TEnum GetValue() => Value;

    public override string ToString() => Value.ToString();
}
