using System;
using System.Collections.Generic;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a OPC UA data variable, that is, a variable node with a specified data type.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Add.DataItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddDataItemNode : OpcAddVariableNode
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
            // The variable attributes are yielded before the data item ones, so derived classes
            // see a stable order.
            foreach (var attribute in base.OnGetAttributes())
            {
                yield return attribute;
            }

            // Definition and ValuePrecision carry a factory that builds a child node for the value
            // under the given node id, unlike the plain Value attributes.
            if (this.Definition != null)
            {
                yield return ("Definition", OpcAttribute.Value, this.Definition, new Func<OpcNodeId, OpcAddNode>(this.CreateDefinitionNode));
            }

            // ValuePrecision is nullable; only a set value is unwrapped and sent.
            if (this.ValuePrecision != null)
            {
                yield return ("ValuePrecision", OpcAttribute.Value, this.ValuePrecision.Value, new Func<OpcNodeId, OpcAddNode>(this.CreateValuePrecisionNode));
            }
        }
    }
}
