using System;
using Opc.DaldaNix;

/// <summary>
/// Converts values between their form in the SDK and their form in the OPC UA stack.
/// </summary>
internal static partial class VariantConverter
{
    /// <summary>
    /// Gets the form in the OPC UA stack of the value specified.
    /// </summary>
    public static object AsValue<T>(T value) => value.AsUaObject();

    /// <summary>
    /// Gets the form in the SDK of the value specified.
    /// </summary>
    public static object AsObject<T>(T value) => value.AsDaldaNixObject();

    /// <summary>
    /// Gets the form in the SDK of the value specified as a value of the type expected.
    /// </summary>
    public static object AsType<T>(T value, Type expectedType) => value.AsDaldaNixObject(expectedType);
}
