using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an OPC UA <i>AnalogItemType</i> Objects for instantiation in the
    ///   <see cref="OpcServer"/> address space.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The <i>AnalogItemType</i> node represents the base type for <i>Objects</i> representing
    ///     a variable that is analog. It contains an <see cref="EngineeringUnit"/>, an
    ///     <see cref="EngineeringUnitRange"/> and an <see cref="InstrumentRange"/> property.
    ///   </para>
    /// </remarks>
    /// <seealso cref="OpcAddDataItemNode"/>
    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddAnalogItemNode : OpcAddDataItemNode
    {
        /// <inheritdoc />
        private protected override IEnumerable<(string, OpcAttribute, Object, Func<OpcNodeId, OpcAddNode>)> EnumerateCommands()
        {
            // Base commands are yielded first, so the inherited variable and data item attributes
            // are always emitted before the analog-specific properties.
            foreach (var item in base.EnumerateCommands())
            {
                yield return item;
            }

            // Each analog property is optional; a null property produces no command, so unset
            // ranges or units are simply not written to the node.
            if (EngineeringUnit != null)
            {
                yield return ("EngineeringUnits", OpcAttribute.Value, EngineeringUnit, null);
            }

            if (EngineeringUnitRange != null)
            {
                yield return ("EURange", OpcAttribute.Value, EngineeringUnitRange, null);
            }

            if (InstrumentRange != null)
            {
                yield return (nameof(InstrumentRange), OpcAttribute.Value, InstrumentRange, null);
            }

            yield break;
        }
    }
}
