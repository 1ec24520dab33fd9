using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Adds a data item node.
    /// </summary>
    /// <remarks>
    /// The OPC UA specification describes a data item node as a
    /// sub-type of a variable node having process data.
    /// </remarks>
    [DebuggerDisplay("Add.DataItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddDataItemNode : OpcAddVariableNode
    {
        /// <summary>
        /// Extends the variable attributes with the data item properties, each emitted only when
        /// set.
        /// </summary>
        protected override IEnumerable<(string name, OpcAttribute attribute, Object value, Func<OpcNodeId, OpcAddNode> createNode)> Attributes()
        {
            foreach (var tuple in base.Attributes())
            {
                yield return tuple;
            }

            if (this.Definition != null)
            {
                // Unlike the analog properties, these carry a factory to create the property node
                // from an id.
                yield return ("Definition", OpcAttribute.Value, this.Definition, this.CreateDefinitionNode);
            }

            if (this.ValuePrecision != null)
            {
                // ValuePrecision is nullable, so its unwrapped value is passed.
                yield return ("ValuePrecision", OpcAttribute.Value, this.ValuePrecision.Value, this.CreateValuePrecisionNode);
            }
        }
    }


}
