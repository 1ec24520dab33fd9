// The attribute lookups stand under other names in the callers; each name points at AttributeHelper.
global using AttributeLookup = AttributeHelper;
global using AttributeReader = AttributeHelper;

using System;
using System.Reflection;

internal static partial class AttributeHelper
{
    public static T GetCustomAttribute<T>(MemberInfo member) where T : Attribute => GetAttribute<T>(member);
}
