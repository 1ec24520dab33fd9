using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of OPC simple attribute operands.
    /// </summary>
    public class OpcSimpleAttributeOperandCollection : Collection<OpcSimpleAttributeOperand> { }
}
