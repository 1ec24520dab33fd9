using System.Reflection;
using Opc.DaldaNix;

/// <summary>
/// Represents the data type dictionary of the data types that an assembly declares for one
/// encoding namespace.
/// </summary>
internal sealed class TypeDictionaryContext : OpcDataTypeDictionary
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TypeDictionaryContext"/> class for the types
    /// of the assembly specified.
    /// </summary>
    public TypeDictionaryContext(Assembly assembly, OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace)
        : base(typeSystem, nodeId, name, @namespace)
    {
        this.Assembly = assembly;
    }

    /// <summary>
    /// Gets the assembly declaring the types of the dictionary.
    /// </summary>
    public Assembly Assembly { get; }
}
