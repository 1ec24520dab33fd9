/*
 * Creates ResourceManager instances over a type's own assembly. Component types use the type's
 * full name as the base name. Other types use a name composed from a location, a base name and the
 * type's short name, and passing a component type to that overload throws ArgumentException.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

internal static class ResourceLocator {
    public static ResourceManager GetResourceManager<T>(String location) where T : Component {
        if (!typeof(T).IsDefined(typeof(ObfuscationAttribute))) {
            throw new ArgumentException("The type specified can not used if it is obfuscated.");
        }

        location = location ?? ProductNames.RootNamespace();

        return new ResourceManager(typeof(T).FullName, typeof(T).Assembly);
    }

    public static ResourceManager GetResourceManagerAt<T>(String location, String baseName) where T : class {
        if (typeof(T).IsSubclassOf(typeof(Component))) {
            throw new ArgumentException("The resources of the component type shall be queried using the overload without a location parameter.");
        }

        if (!typeof(T).IsDefined(typeof(ObfuscationAttribute))) {
            throw new ArgumentException("The type specified can not used if it is obfuscated.");
        }

        // A null location falls back to ProductNames.RootNamespace().
        location = location ?? ProductNames.RootNamespace();

        // Example: location "Opc.DaldaNix", base "Res", type Foo gives "Opc.DaldaNix.Res.Foo".
        return new ResourceManager(location + "." + baseName + "." + typeof(T).Name, typeof(T).Assembly);
    }
}
