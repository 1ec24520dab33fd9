/*
 * Extends the add-node item list with analog-specific properties, adding each one only when its
 * value is non-null.
 */
namespace Opc.DaldaNix {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography.X509Certificates;
    using Opc.Ua;
    using Opc.Ua.Server;

    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddAnalogItemNode : OpcAddDataItemNode {

        /// <summary>
        /// Base items are yielded first, so the order is the inherited items, then engineering
        /// units, then units range, then instrument range.
        /// </summary>
        protected override IEnumerable<(String Path, OpcAttribute Attribute, Object Value, Func<OpcNodeId, OpcAddNode> Factory)> ExecCore() {
            // Iterators run lazily, so base.ExecCore does no work until the caller starts
            // enumerating.
            IEnumerable<(String Path, OpcAttribute Attribute, Object Value, Func<OpcNodeId, OpcAddNode> Factory)> items = base.ExecCore();
            foreach ((String Path, OpcAttribute Attribute, Object Value, Func<OpcNodeId, OpcAddNode> Factory) item in items) {
                yield return item;
            }
            if (EngineeringUnit != null) {
                // Factory is null for the three analog entries, unlike the Definition and
                // ValuePrecision entries, so no node-creating delegate comes with these paths.
                yield return (Path: OpcBrowsePath.Reserved.EngineeringUnits, Attribute: OpcAttribute.Value, Value: EngineeringUnit, Factory: null);
            }
            if (EngineeringUnitRange != null) {
                yield return (Path: OpcBrowsePath.Reserved.EngineeringUnitsRange, Attribute: OpcAttribute.Value, Value: EngineeringUnitRange, Factory: null);
            }
            // A null InstrumentRange leaves its reserved path out of the result entirely.
            if (InstrumentRange != null) {
                yield return (Path: OpcBrowsePath.Reserved.InstrumentRange, Attribute: OpcAttribute.Value, Value: InstrumentRange, Factory: null);
            }
        }

    }

}
