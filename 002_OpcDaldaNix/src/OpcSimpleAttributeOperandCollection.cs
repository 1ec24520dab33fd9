using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix;

/// <summary>
/// Provides a collection of <see cref="OpcSimpleAttributeOperand"/> instances.
/// </summary>
public class OpcSimpleAttributeOperandCollection : Collection<OpcSimpleAttributeOperand>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperandCollection"/> class.
    /// </summary>
    public OpcSimpleAttributeOperandCollection()
    {
    }
}

/// <summary>
/// Provides a read-only wrapper around a list of <see cref="OpcSimpleAttributeOperand"/> instances.
/// </summary>
public class OpcSimpleAttributeOperandReadOnlyCollection : ReadOnlyCollection<OpcSimpleAttributeOperand>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperandReadOnlyCollection"/> class.
    /// </summary>
    /// <param name="list">
    /// The list.
    /// </param>
    public OpcSimpleAttributeOperandReadOnlyCollection(IList<OpcSimpleAttributeOperand> list) : base(list)
    {
    }
}
