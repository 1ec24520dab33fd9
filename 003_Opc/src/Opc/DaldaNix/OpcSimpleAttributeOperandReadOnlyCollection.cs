using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only collection of OPC simple attribute operands.
    /// </summary>
    public class OpcSimpleAttributeOperandReadOnlyCollection : ReadOnlyCollection<OpcSimpleAttributeOperand>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperandReadOnlyCollection"/> class that is a read-only wrapper around the specified list.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="list" /> is <see langword="null" />.
        /// </exception>
        public OpcSimpleAttributeOperandReadOnlyCollection(IList<OpcSimpleAttributeOperand> list)
            : base(list) { }
    }
}
