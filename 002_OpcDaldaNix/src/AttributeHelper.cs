/*
 * Looks up custom attributes on types and members. A null member counts as having none, so the
 * lookups return null and the checks return false instead of throwing.
 */
using System;
using System.Reflection;

/// <summary>
/// Gets the custom attributes of types and members.
/// </summary>
internal static partial class AttributeHelper
{
    public static T GetAttribute<T>(MemberInfo member) where T : Attribute => member?.GetCustomAttribute<T>();

    public static bool HasAttribute<T>(MemberInfo member) where T : Attribute => member != null && member.IsDefined(typeof(T));

    /// <summary>
    /// This extension form and the other short names all forward to HasAttribute, so they share its
    /// null handling.
    /// </summary>
    public static bool IsDefined<T>(this MemberInfo member) where T : Attribute => HasAttribute<T>(member);

    public static T a<T>(MemberInfo member) where T : Attribute => GetAttribute<T>(member);

    public static bool e<T>(MemberInfo member) where T : Attribute => HasAttribute<T>(member);
}
