// The value conversions stand under a second name in the callers; it points at VariantConverter.
global using ValueConverter = VariantConverter;

/// <summary>
/// The names the callers give the conversions of <see cref="VariantConverter"/>.
/// </summary>
internal static partial class VariantConverter
{
    public static object ToUaValue<T>(T value) => AsValue(value);
    public static object ToVariantValue<T>(T value) => AsValue(value);
    public static object FromUaValue<T>(T value) => AsObject(value);
    public static object FromVariantValue<T>(T value) => AsObject(value);
}
