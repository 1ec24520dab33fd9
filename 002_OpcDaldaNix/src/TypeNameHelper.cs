/*
 * Forwards each call, with its arguments unchanged, to the UaTypeConverter member of the same or a
 * near name.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The same as <see cref="UaTypeConverter"/> (the members called under these names).
/// </summary>
internal static class TypeNameHelper
{
    public static T CreateWithArguments<T, TArgument>(Type type, (Type, object)[] parameters) where T : class
        => UaTypeConverter.CreateWithArguments<T, TArgument>(type, parameters);

    /// <summary>
    /// Gives the same result as GetTypeDisplayName, since both forward to one converter method.
    /// </summary>
    public static string GetDisplayName(Type type) => UaTypeConverter.GetTypeDisplayName(type);

    public static string GetTypeDisplayName(Type type) => UaTypeConverter.GetTypeDisplayName(type);

    public static IEnumerable<Type> GetNestedTypesSafe(Type type) => UaTypeConverter.GetNestedTypesSafe(type);

    public static bool IsBuiltInType(Type type) => UaTypeConverter.IsBuiltInType(type);

    /// <summary>
    /// Whatever the name suggests, this returns what UaTypeConverter.ToUaType gives for the type.
    /// </summary>
    public static Type MakeGenericWithArgument(Type type) => UaTypeConverter.ToUaType(type);

    public static Type UnwrapElementType(Type type) => UaTypeConverter.UnwrapElementType(type);
}
