/*
 * Finds and caches one ResourceManager per type, under a single lock. For an uncached type it
 * first looks in the type's assembly for an embedded resource whose name ends with the type name
 * plus .resources. If none matches, it falls back to a static property or method on the type that
 * yields a ResourceManager. Only successful lookups are stored, so a type without resources is
 * searched again on each call. The string getters return null when no manager is found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Reflection;

internal static class ResourceCache {
    /// <summary>
    /// Keyed by the type that was asked for. Values are never null, because only managers that were
    /// found get added.
    /// </summary>
    private static readonly Dictionary<Type, ResourceManager> resources = new Dictionary<Type, ResourceManager>();
    private static readonly Object _syncRoot = new object();

    public static ResourceManager GetResourceManager<T>() where T : class {
        return GetResourceManager(typeof(T));
    }

    public static ResourceManager GetResourceManager(Type resourcesType) {
        Guard.ValidateNotNull(resourcesType, "resourcesType", false);

        TryGetResourceManager(resourcesType, out ResourceManager result);
        return result;
    }

    public static string GetResourceString(Type resourcesType, String resourceName) {
        Guard.ValidateNotNull(resourcesType, "resourcesType", false);
        Guard.ValidateNotNull(resourceName, "resourceName", false);

        if (TryGetResourceManager(resourcesType, out ResourceManager result)) {
            return result.GetString(resourceName);
        }

        return null;
    }

    public static string GetResourceString(Type resourcesType, String resourceName, CultureInfo culture) {
        Guard.ValidateNotNull(resourcesType, "resourcesType", false);
        Guard.ValidateNotNull(resourceName, "resourceName", false);

        if (TryGetResourceManager(resourcesType, out ResourceManager result)) {
            return result.GetString(resourceName, culture);
        }

        return null;
    }

    private static Boolean TryGetResourceManager(Type resourcesType, out ResourceManager resourceManager) {
        // The lock covers lookup, search and insertion, so two threads cannot both try to add the
        // same type, which Dictionary.Add would reject.
        lock (_syncRoot) {
            if (!resources.TryGetValue(resourcesType, out resourceManager)) {
                if (TryGetResx(resourcesType, out resourceManager) || TryGetFromMembers(resourcesType, out resourceManager)) {
                    resources.Add(resourcesType, resourceManager);
                }
            }

            return resourceManager != null;
        }
    }

    private static Boolean TryGetFromMembers(Type resourcesType, out ResourceManager resourceManager) {
        resourceManager = null;

        BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.GetProperty;
        MemberInfo[] members = resourcesType.GetMembers(bindingFlags);
        foreach (MemberInfo member in members) {
            // The first static property, or method invoked with no arguments, whose type is
            // ResourceManager and whose value is non-null wins.
            if (member is PropertyInfo currentProperty && currentProperty.PropertyType == typeof(ResourceManager)) {
                resourceManager = currentProperty.GetValue(null) as ResourceManager;
            }
            else if (member is MethodInfo currentMethod && currentMethod.ReturnType == typeof(ResourceManager)) {
                resourceManager = currentMethod.Invoke(null, null) as ResourceManager;
            }

            if (resourceManager != null) {
                break;
            }
        }

        return resourceManager != null;
    }

    private static Boolean TryGetResx(Type resourcesType, out ResourceManager resourceManager) {
        resourceManager = null;

        // Matching ignores case. For example, type Strings matches manifest name
        // App.Strings.resources, which gives base name App.Strings once the extension is dropped.
        String resxFile = resourcesType.Name + ".resources";
        String[] manifestResources = resourcesType.Assembly.GetManifestResourceNames();
        foreach (String name in manifestResources) {
            if (name.EndsWith(resxFile, StringComparison.OrdinalIgnoreCase)) {
                String baseName = Path.GetFileNameWithoutExtension(name);
                resourceManager = new ResourceManager(baseName, resourcesType.Assembly);
                break;
            }
        }

        return resourceManager != null;
    }
}
