using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Adds an analog item (field of engineering units and a value that can be read, written, 
    /// and subscribed to) to an OPC UA server namespace.
    /// </summary>
    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddAnalogItemNode : OpcAddDataItemNode
    {
        /// <summary>
        /// Yields the data item's child entries first, then one entry per analog property that is
        /// set; a null property adds no child, and no entry carries a node getter.
        /// </summary>
        internal override IEnumerable<(string, OpcAttribute, object, Func<OpcNodeId, OpcAddNode>)> ChildDefinitions()
        {
            foreach (var child in base.ChildDefinitions())
                yield return child;

            // Each tuple names the child, the attribute to write and the value to write to it.
            if (this.EngineeringUnit != null)
                yield return ("EngineeringUnits", OpcAttribute.Value, this.EngineeringUnit, null);

            if (this.EngineeringUnitRange != null)
                yield return ("EURange", OpcAttribute.Value, this.EngineeringUnitRange, null);

            if (this.InstrumentRange != null)
                yield return ("InstrumentRange", OpcAttribute.Value, this.InstrumentRange, null);
        }
    }
}
