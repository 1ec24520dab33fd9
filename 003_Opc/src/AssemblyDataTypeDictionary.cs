using System.Reflection;

using Opc.DaldaNix;

/// <summary>
/// Provides an OPC UA data type dictionary.
/// </summary>
internal sealed class AssemblyDataTypeDictionary : OpcDataTypeDictionary
{
    /// <summary>
    /// Set once in a constructor and never null afterwards, because both constructors reject null
    /// before storing it.
    /// </summary>
    private readonly Assembly assembly;

    /// <summary>
    /// Initializes a new instance of the <see cref="AssemblyDataTypeDictionary"/> class
    /// with the specified runtime type provider, type system, root node identifier
    /// and browse name.
    /// </summary>
    /// <param name="assembly">The run-time type provider.</param>
    /// <param name="typeSystem">The type system the dictionary belongs to.</param>
    /// <param name="rootNode">The root node identifier.</param>
    /// <param name="browseName">The user-defined browse name.</param>
    public AssemblyDataTypeDictionary(Assembly assembly, AssemblyDataTypeSystem typeSystem, OpcNodeId rootNode, OpcName browseName)
        : base(typeSystem, rootNode, browseName)
    {
        // The check runs after the base constructor, so the base is already built from typeSystem,
        // rootNode and browseName before a null assembly is rejected.
        Guard.ThrowIfNullDeep(assembly, nameof(assembly), false);

        this.assembly = assembly;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AssemblyDataTypeDictionary"/> class
    /// with the specified runtime type provider, type system, root node identifier,
    /// browse name, and default namespace.
    /// </summary>
    /// <param name="assembly">The run-time type provider.</param>
    /// <param name="typeSystem">The type system the dictionary belongs to.</param>
    /// <param name="rootNode">The root node identifier.</param>
    /// <param name="browseName">The user-defined browse name.</param>
    /// <param name="defaultNamespace">The default namespace of the dictionary.</param>
    public AssemblyDataTypeDictionary(Assembly assembly, AssemblyDataTypeSystem typeSystem, OpcNodeId rootNode, OpcName browseName, OpcNamespace defaultNamespace)
        : base(typeSystem, rootNode, browseName, defaultNamespace)
    {
        // Same rule as the other constructor. A null assembly throws only after the base
        // constructor with defaultNamespace has run.
        Guard.ThrowIfNullDeep(assembly, nameof(assembly), false);
        
        this.assembly = assembly;
    }

    /// <summary>
    /// Gets the run-time type provider of the current OPC UA data type dictionary.
    /// </summary>
    /// <returns>
    /// The assembly providing the run-time types.
    /// </returns>
    public Assembly GetIntType() 
    {
        // Returns the assembly given at construction, which is never null. The same instance is
        // returned on every call.
        return this.assembly;
    }
}
