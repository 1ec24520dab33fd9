using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an OPC UA <i>DataItemType</i> Objects for instantiation in the
    ///   <see cref="OpcServer"/> address space.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The <i>DataItemType</i> represents the base type for <i>Objects</i> representing
    ///     a data item variable. It contains a
    ///     <see cref="Definition"/> and a <see cref="ValuePrecision"/> property.
    ///   </para>
    /// </remarks>
    /// <seealso cref="OpcAddNode"/>
    [DebuggerDisplay("Add.DataItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddDataItemNode : OpcAddVariableNode
    {
        /// <inheritdoc />
        private protected override IEnumerable<(string, OpcAttribute, Object, Func<OpcNodeId, OpcAddNode>)> EnumerateCommands()
        {
            // Inherited variable commands come first so the data item properties are applied on
            // top of an already described variable.
            foreach (var item in base.EnumerateCommands())
            {
                yield return item;
            }

            if (Definition != null)
            {
                yield return (nameof(Definition), OpcAttribute.Value, Definition, CreateDefinitionNode);
            }

            // ValuePrecision is nullable; the pattern match skips it when unset and unwraps the
            // Double when present.
            if (ValuePrecision is Double valuePrecision)
            {
                yield return (nameof(ValuePrecision), OpcAttribute.Value, valuePrecision, CreateValuePrecisionNode);
            }

            yield break;
        }
    }
}
