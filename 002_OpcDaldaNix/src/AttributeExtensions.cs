using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Wraps reflection attribute lookups so that an attribute whose type cannot be loaded yields null,
/// an empty sequence or false instead of a TypeLoadException.
/// </summary>
internal static class AttributeExtensions
{
    /// <summary>
    /// Obtains information about the attributes associated with the 
    /// <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <param name="object">The attribute provider object</param>
    public static Attribute GetAttribute(this ICustomAttributeProvider @object)
    {
        // Does not search the inheritance chain, so attributes declared only on a base member are
        // not found.
        return GetAttribute(@object, false);
    }

    /// <summary>
    /// Obtains information about the attribute of a specified type 
    /// associated with the <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <param name="object">The attribute provider object</param>
    /// <param name="type">
    /// The attribute type to get the attribute instance for.
    /// </param>
    public static Attribute GetAttribute(
        this ICustomAttributeProvider @object,
        Type type)
    {
        return GetAttribute(@object, type, false);
    }

    /// <summary>
    /// Obtains information about the attribute of a specified type 
    /// associated with the <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <param name="object">The attribute provider object</param>
    /// <param name="inherit">
    /// <c>true</c> to search this member's inheritance chain to find the 
    /// attributes; otherwise, <c>false</c>.
    /// </param>
    public static Attribute GetAttribute(
        this ICustomAttributeProvider @object,
        bool inherit)
    {
        // The null check sits outside the try block, so a null provider still throws even though
        // load failures are swallowed.
        ArgumentGuard.NotNull(@object, nameof(@object));

        // This initial empty array is always replaced by the call below or left behind by an early
        // return.
        var attributes = Array.Empty<object>();

        try
        {
            // Any attribute type on the member that cannot be loaded fails the whole call, so one
            // bad attribute hides all the others.
            attributes = @object.GetCustomAttributes(inherit);
        }
        catch (TypeLoadException)
        {
            // Unable to load the defined attribute type; return null;
            return null;
        }

        // A member with no attributes returns null, the same result as a load failure, so callers
        // cannot tell the two apart.
        if (attributes.Length == 0)
            return null;

        // Return the first attribute
        return (Attribute)attributes[0];
    }

    /// <summary>
    /// Obtains information about the attribute of a specified type 
    /// associated with the <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <param name="object">The attribute provider object</param>
    /// <param name="type">
    /// The attribute type to get the attribute instance for.
    /// </param>
    /// <param name="inherit">
    /// <c>true</c> to search this member's inheritance chain to find the 
    /// attributes; otherwise, <c>false</c>.
    /// </param>
    public static Attribute GetAttribute(
        this ICustomAttributeProvider @object,
        Type type,
        bool inherit)
    {
        ArgumentGuard.NotNull(@object, nameof(@object));

        var attributes = Array.Empty<object>();

        try
        {
            // Filtering by type happens inside the reflection call, so an unloadable attribute of
            // another type can still make this return null.
            attributes = @object.GetCustomAttributes(type, inherit);
        }
        catch (TypeLoadException)
        {
            // Unable to load the defined attribute type; return null;
            return null;
        }

        // With several matches, only the first element of the reflection result is returned.
        if (attributes.Length == 0)
            return null;

        // Return the first attribute
        return (Attribute)attributes[0];
    }

    /// <summary>
    /// Obtains information about the attribute of a specified type 
    /// associated with the <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <typeparam name="T">
    /// The attribute type to get the attribute instance for.
    /// </typeparam>
    /// <param name="object">The attribute provider object</param>
    public static T GetAttribute<T>(this ICustomAttributeProvider @object)
        where T : Attribute
    {
        // Calls GetAttributeOfType explicitly with inherit false so the result stays typed as T.
        return GetAttributeOfType<T>(@object, false);
    }

    /// <summary>
    /// Obtains information about the attribute of a specified type 
    /// associated with the <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <typeparam name="T">
    /// The attribute type to get the attribute instance for.
    /// </typeparam>
    /// <param name="object">The attribute provider object</param>
    /// <param name="inherit">
    /// <c>true</c> to search this member's inheritance chain to find the 
    /// attributes; otherwise, <c>false</c>.
    /// </param>
    public static T GetAttributeOfType<T>(
        this ICustomAttributeProvider @object,
        bool inherit)
        where T : Attribute
    {
        ArgumentGuard.NotNull(@object, nameof(@object));

        var attributes = Array.Empty<object>();

        try
        {
            // Reflection returns only instances assignable to T, so the as-cast below never yields
            // null for a returned element.
            attributes = @object.GetCustomAttributes(typeof(T), inherit);
        }
        catch (TypeLoadException)
        {
            // Unable to load the defined attribute type; return null;
            return null;
        }

        if (attributes.Length == 0)
            return null;

        // Return the first attribute
        return attributes[0] as T;
    }

    /// <summary>
    /// Obtains information about the attributes associated with the 
    /// <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <param name="object">The attribute provider object</param>
    public static IEnumerable<Attribute> EnumerateAttributes(
        this ICustomAttributeProvider @object)
    {
        // Always returns a sequence and never null, even when the attribute types cannot be
        // loaded.
        return EnumerateAttributesInherit(@object, false);
    }

    /// <summary>
    /// Obtains information about the attributes associated with the 
    /// <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <param name="object">The attribute provider object</param>
    /// <param name="inherit">
    /// <c>true</c> to search this member's inheritance chain to find the 
    /// attributes; otherwise, <c>false</c>.
    /// </param>
    public static IEnumerable<Attribute> EnumerateAttributesInherit(
        this ICustomAttributeProvider @object,
        bool inherit)
    {
        ArgumentGuard.NotNull(@object, nameof(@object));

        var attributes = Array.Empty<object>();

        try
        {
            // The attributes are read eagerly here, so a TypeLoadException surfaces at this call
            // rather than during later enumeration.
            attributes = @object.GetCustomAttributes(inherit);
        }
        catch (TypeLoadException)
        {
            // Unable to load the defined attribute type; return no attributes;
            return Array.Empty<Attribute>();
        }

        // Return all attributes
        return attributes.Cast<Attribute>();
    }

    /// <summary>
    /// Obtains information about the attributes associated with the 
    /// <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <typeparam name="T">
    /// The attribute type to get the attribute instance for.
    /// </typeparam>
    /// <param name="object">The attribute provider object</param>
    public static IEnumerable<T> EnumerateAttributesOfType<T>(
        this ICustomAttributeProvider @object) 
        where T : Attribute
    {
        // Results are not filtered beyond T, so subclasses of T are included.
        return EnumerateAttributesOfTypeInherit<T>(@object, false);
    }

    /// <summary>
    /// Obtains information about the attributes associated with the 
    /// <see cref="ICustomAttributeProvider"/> object.
    /// </summary>
    /// <typeparam name="T">
    /// The attribute type to get the attribute instance for.
    /// </typeparam>
    /// <param name="object">The attribute provider object</param>
    /// <param name="inherit">
    /// <c>true</c> to search this member's inheritance chain to find the 
    /// attributes; otherwise, <c>false</c>.
    /// </param>
    public static IEnumerable<T> EnumerateAttributesOfTypeInherit<T>(
        this ICustomAttributeProvider @object,
        bool inherit)
        where T : Attribute
    {
        ArgumentGuard.NotNull(@object, nameof(@object));

        var attributes = Array.Empty<object>();

        try
        {
            // The Cast below is lazy but cannot fail, because every element returned here is
            // assignable to T.
            attributes = @object.GetCustomAttributes(typeof(T), inherit);
        }
        catch (TypeLoadException)
        {
            // Unable to load the defined attribute type; return no attributes;
            return Array.Empty<T>();
        }

        // Return all attributes
        return attributes.Cast<T>();
    }

    /// <summary>
    /// Indicates whether a specified attribute is defined on a member of a 
    /// type.
    /// </summary>
    /// <typeparam name="T">
    /// The attribute type to check whether it is defined on a member of a 
    /// type or not.
    /// </typeparam>
    /// <param name="object"> 
    /// The attribute provider object of the member to check for an 
    /// attribute on.
    /// </param>
    public static bool IsAttributeDefined<T>(this ICustomAttributeProvider @object)
    {
        // T is not constrained to Attribute here, so any type may be passed and is handed straight
        // to IsDefined.
        return IsAttributeDefinedInherit<T>(@object, false);
    }

    /// <summary>
    /// Indicates whether the specified attribute is defined on a member of a 
    /// type, and if so identifies it as specified by the <paramref name="inherit"/>
    /// parameter.
    /// </summary>
    /// <typeparam name="T">
    /// The attribute type to check whether it is defined on a member of a 
    /// type or not.
    /// </typeparam>
    /// <param name="object"> 
    /// The attribute provider object of the member to check for an 
    /// attribute on.
    /// </param>
    /// <param name="inherit">
    /// <c>true</c> to search this member's inheritance chain to find the 
    /// attributes; otherwise, <c>false</c>.
    /// </param>
    public static bool IsAttributeDefinedInherit<T>(
        this ICustomAttributeProvider @object,
        bool inherit)
    {
        ArgumentGuard.NotNull(@object, nameof(@object));

        try
        {
            // IsDefined avoids creating attribute instances and only reports whether a matching
            // one exists.
            return @object.IsDefined(typeof(T), inherit);
        }
        catch (TypeLoadException)
        {
            // Unable to load the defined attribute type; return false;
        }

        // Reached only after a TypeLoadException, which is reported as not defined.
        return false;
    }
}
