using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Adds a data item (field of a custom OPC server type and a value that can be read, written, 
    /// and subscribed to) to an OPC UA server namespace.
    /// </summary>
    [DebuggerDisplay("Add.DataItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddDataItemNode : OpcAddVariableNode
    {
        /// <summary>
        /// Base entries come first, then Definition and ValuePrecision only when set, each paired
        /// with its node getter.
        /// </summary>
        internal override IEnumerable<(string, OpcAttribute, object, Func<OpcNodeId, OpcAddNode>)> ChildDefinitions()
        {
            foreach (var child in base.ChildDefinitions())
                yield return child;

            if (this.Definition != null)
                yield return ("Definition", OpcAttribute.Value, this.Definition, this.DefinitionNodeGetter);

            // ValuePrecision is nullable, so zero still yields an entry and only a missing value
            // is skipped.
            if (this.ValuePrecision.HasValue)
                yield return ("ValuePrecision", OpcAttribute.Value, this.ValuePrecision.Value, this.ValuePrecisionNodeGetter);
        }
    }
}
