using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

/// <summary>
/// Provides <see cref="ResourceManager"/> instances for types.
/// </summary>
internal static class ResourceManagerFactory
{
	/// <summary>
	/// Gets the <see cref="ResourceManager"/> for the type.
	/// </summary>
	/// <remarks>
	/// The type given by <typeparamref name="T"/> must be marked with
	/// <see cref="ObfuscationAttribute" />.
	/// </remarks>
	/// <typeparam name="T">The type to get the resource manager for.</typeparam>
	/// <param name="baseName">The base name of the resource manager.</param>
	public static ResourceManager CreateComponentResources<T>(string baseName)
		where T : Component
	{
		if (!typeof(T).IsDefined(typeof(ObfuscationAttribute)))
			throw new ArgumentException(ResourceStringCache.Lookup(414884488));

		// A null base name is replaced, but the resource manager below is named after the type's
		// full name, so the base name does not affect the result here.
		baseName = baseName ?? AssemblyProvider.b();
		return new ResourceManager(typeof(T).FullName, typeof(T).Assembly);
	}

	/// <summary>
	/// Gets the <see cref="ResourceManager"/> for the type.
	/// </summary>
	/// <remarks>
	/// The type given by <typeparamref name="T"/> must be marked with
	/// <see cref="ObfuscationAttribute" />.
	/// </remarks>
	/// <typeparam name="T">The type to get the resource manager for.</typeparam>
	/// <param name="baseName">The base name of the resource manager.</param>
	/// <param name="folder">The sub folder of the resource manager.</param>
	public static ResourceManager CreateResources<T>(string baseName, string folder)
		where T : class
	{
		// Component types are rejected here; they go through CreateComponentResources instead.
		if (typeof(T).IsSubclassOf(typeof(Component)))
			throw new ArgumentException(ResourceStringCache.Lookup(414884439));

		if (!typeof(T).IsDefined(typeof(ObfuscationAttribute)))
			throw new ArgumentException(ResourceStringCache.Lookup(414884488));

		baseName = baseName ?? AssemblyProvider.b();
		// The resource name is the base name, the folder and the type name joined by the same
		// looked-up separator, resolved in the type's own assembly.
		return new ResourceManager($"{baseName}{ResourceStringCache.Lookup(415100661)}{folder}{ResourceStringCache.Lookup(415100661)}{typeof(T).Name}", typeof(T).Assembly);
	}
}
