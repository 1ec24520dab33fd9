using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

/// <summary>
/// Caches one ResourceManager per type, found first by embedded resource name and then by a static
/// member that yields one. All cache access goes through syncRoot.
/// </summary>
internal static class ResourceLookup
{
    private static readonly Dictionary<Type, ResourceManager> cache = new Dictionary<Type, ResourceManager>();
    private static readonly object syncRoot = new object();

    /// <summary>
    /// Returns the <see cref="ResourceManager"/> of the specified <see cref="Type"/>.
    /// </summary>
    /// <typeparam name="T">
    /// The type whose resources are to be retrieved.
    /// </typeparam>
    /// <returns>
    /// The associated <see cref="ResourceManager"/>; <see langword="null"/>
    /// if no <see cref="ResourceManager"/> is associated with the type.
    /// </returns>
    public static ResourceManager GetResourceManager<T>() where T : class
    {
        return GetResourceManager(typeof(T));
    }

    /// <summary>
    /// Returns the <see cref="ResourceManager"/> of the specified <see cref="Type"/>.
    /// </summary>
    /// <param name="resourcesType">
    /// The type whose resources are to be retrieved.
    /// </param>
    /// <returns>
    /// The associated <see cref="ResourceManager"/>; <see langword="null"/>
    /// if no <see cref="ResourceManager"/> is associated with the type.
    /// </returns>
    public static ResourceManager GetResourceManager(Type resourcesType)
    {
        // The GetString overloads return null both when no manager exists and when the manager
        // lacks the resource.
        Guard.ThrowIfNullDeep(resourcesType, nameof(resourcesType), false);
        
        ResourceManager resourceManager;
        TryGetResourceManager(resourcesType, out resourceManager);

        return resourceManager;
    }

    /// <summary>
    /// Returns the string value of the resource with the specified resource type
    /// and name using the resources registered in the <see cref="ResourceManager"/>
    /// of the resource type.
    /// </summary>
    /// <param name="resourcesType">
    /// The type whose resources are to be retrieved.
    /// </param>
    /// <param name="resourceName">
    /// The name of the resource to retrieve.
    /// </param>
    /// <returns>
    /// The string value of the resource localized for the current UI culture;
    /// or <see langword="null"/> if <paramref name="resourcesType"/>
    /// has no <see cref="ResourceManager"/> registered.
    /// </returns>
    public static string GetString(Type resourcesType, string resourceName)
    {
        Guard.ThrowIfNullDeep(resourcesType, nameof(resourcesType), false);
        Guard.ThrowIfNullDeep(resourceName, nameof(resourceName), false);

        ResourceManager resourceManager;
        if (TryGetResourceManager(resourcesType, out resourceManager))
        {
            return resourceManager.GetString(resourceName);
        }

        return null;
    }

    /// <summary>
    /// Returns the string value of the resource with the specified resource type
    /// and name using the resources registered in the <see cref="ResourceManager"/>
    /// of the resource type.
    /// </summary>
    /// <param name="resourcesType">
    /// The type whose resources are to be retrieved.
    /// </param>
    /// <param name="resourceName">
    /// The name of the resource to retrieve.
    /// </param>
    /// <param name="culture">
    /// An object that represents the culture for which the resource
    /// is localized. Note that if the resource is not localized for this
    /// culture, the lookup will fall back using the culture's <see cref="CultureInfo.Parent"/>
    /// property, stopping after checking in the neutral culture.
    /// </param>
    /// <returns>
    /// The string value of the resource localized for the specified culture;
    /// or <see langword="null"/> if <paramref name="resourcesType"/>
    /// has no <see cref="ResourceManager"/> registered.
    /// </returns>
    public static string GetString(Type resourcesType, string resourceName, CultureInfo culture)
    {
        Guard.ThrowIfNullDeep(resourcesType, nameof(resourcesType), false);
        Guard.ThrowIfNullDeep(resourceName, nameof(resourceName), false);

        ResourceManager resourceManager;
        if (TryGetResourceManager(resourcesType, out resourceManager))
        {
            return resourceManager.GetString(resourceName, culture);
        }

        return null;
    }
    
    /// <summary>
    /// Only successful lookups are cached, so a type without resources is searched again on every
    /// call. The lock covers the search too, which keeps two threads from both adding the same key
    /// and making Add throw.
    /// </summary>
    private static bool TryGetResourceManager(Type resourcesType, out ResourceManager resourceManager)
    {
        lock (syncRoot)
        {
            if (!cache.TryGetValue(resourcesType, out resourceManager))
            {
                // Naming is tried first. The reflection fallback can invoke arbitrary static
                // members, so it only runs when no embedded resource name matches.
                if (TryEvaluateResourcesByNaming(resourcesType, out resourceManager) ||
                    TryEvaluateResourcesByReflection(resourcesType, out resourceManager))
                {
                    cache.Add(resourcesType, resourceManager);
                }
            }

            // Both Try methods set the out value to null on failure, so a null here means nothing
            // was found and nothing was cached.
            return (resourceManager != null);
        }
    }

    private static bool TryEvaluateResourcesByReflection(Type resourcesType, out ResourceManager resourceManager)
    {
        resourceManager = null;

        // Only static members are requested, which is why property.GetValue and method.Invoke are
        // called with a null target.
        const BindingFlags bindingFlags = BindingFlags.Static |
            BindingFlags.Public | BindingFlags.NonPublic |
            BindingFlags.GetProperty | BindingFlags.InvokeMethod;

        foreach (var member in resourcesType.GetMembers(bindingFlags))
        {
            var property = member as PropertyInfo;
            if ((property != null) && property.PropertyType == typeof(ResourceManager))
            {
                resourceManager = property.GetValue(null) as ResourceManager;
            }
            else
            {
                var method = member as MethodInfo;
                // Invoke passes no arguments, so a matching method that takes parameters will
                // throw here instead of being skipped.
                if ((method != null) && method.ReturnType == typeof(ResourceManager))
                {
                    resourceManager = method.Invoke(null, null) as ResourceManager;
                }
            }

            // The first member that yields a non-null manager wins. A member that returns null
            // does not stop the search.
            if (resourceManager != null)
            {
                break;
            }
        }

        return (resourceManager != null);
    }

    private static bool TryEvaluateResourcesByNaming(Type resourcesType, out ResourceManager resourceManager)
    {
        resourceManager = null;

        // The match is a suffix check and ignores case, so "Foo.resources" also matches
        // "Other.Foo.resources" and "MyFoo.resources". The first such name in manifest order is
        // used.
        var expectedResourceName = resourcesType.Name + ".resources";

        foreach (var resourceName in resourcesType.Assembly.GetManifestResourceNames())
        {
            if (resourceName.EndsWith(expectedResourceName, StringComparison.OrdinalIgnoreCase))
            {
                // This strips only ".resources" from a name like "Ns.Foo.resources", leaving the
                // base name "Ns.Foo" that ResourceManager expects.
                var baseName = Path.GetFileNameWithoutExtension(resourceName);
                resourceManager = new ResourceManager(baseName, resourcesType.Assembly);
                break;
            }
        }

        return (resourceManager != null);
    }
}
