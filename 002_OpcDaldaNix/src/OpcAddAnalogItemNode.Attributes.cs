using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Adds an analog item node.
    /// </summary>
    /// <remarks>
    /// The OPC UA specification describes an analog item node as a
    /// sub-type of a variable node having analog process data.
    /// </remarks>
    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddAnalogItemNode : OpcAddDataItemNode
    {
        /// <summary>
        /// Returns all attributes defined by the current node.
        /// </summary>
        protected override IEnumerable<(string name, OpcAttribute attribute, Object value, Func<OpcNodeId, OpcAddNode> createNode)> Attributes()
        {
            // Base attributes come first, so the analog ones are appended after the data item
            // ones.
            foreach (var tuple in base.Attributes())
            {
                yield return tuple;
            }

            // Each analog property is emitted only when set, and none of them supplies a node
            // factory.
            if (this.EngineeringUnit != null)
            {
                yield return ("EngineeringUnits", OpcAttribute.Value, this.EngineeringUnit, null);
            }

            if (this.EngineeringUnitRange != null)
            {
                yield return ("EURange", OpcAttribute.Value, this.EngineeringUnitRange, null);
            }

            if (this.InstrumentRange != null)
            {
                yield return ("InstrumentRange", OpcAttribute.Value, this.InstrumentRange, null);
            }
        }
    }

}
