using System;
using System.Collections.Generic;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a OPC UA analog data item with a value of type <see cref="double"/>.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddAnalogItemNode : OpcAddDataItemNode
    {
        /// <summary>
        /// Gets the attribute container to be passed to the OPC UA server during the add node command.
        /// </summary>
        /// <returns>
        /// The container with the OPC UA attributes of this node to be passed during the add command.
        /// </returns>
        protected override IEnumerable<
            (string Name, OpcAttribute Attribute, object Value, Func<OpcNodeId, OpcAddNode> FormatValue)
            > OnGetAttributes()
        {
            // Base attributes come first, so the analog-specific ones follow those of the data
            // item and variable.
            foreach (var attribute in base.OnGetAttributes())
            {
                yield return attribute;
            }

            // Each analog property is optional; a null property adds no attribute, so the server
            // keeps its own default for it.
            if (this.EngineeringUnit != null)
            {
                yield return ("EngineeringUnits", OpcAttribute.Value, this.EngineeringUnit, null);
            }

            // The engineering unit range and the instrument range are independent; either may be
            // sent without the other.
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
