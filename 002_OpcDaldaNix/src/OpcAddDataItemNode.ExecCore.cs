/*
 * Appends Definition and ValuePrecision entries after the variable-node items; each entry pairs a
 * reserved browse path with a factory that builds an OpcAddNode from an OpcNodeId.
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

    [DebuggerDisplay("Add.DataItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddDataItemNode : OpcAddVariableNode {
        
        /// <summary>
        /// Runs as a lazy iterator, so base items and the checks below are evaluated only while the
        /// caller enumerates.
        /// </summary>
        protected override IEnumerable<(String Path, OpcAttribute Attribute, Object Value, Func<OpcNodeId, OpcAddNode> Factory)> ExecCore() {
            IEnumerable<(String Path, OpcAttribute Attribute, Object Value, Func<OpcNodeId, OpcAddNode> Factory)> items = base.ExecCore();
            foreach ((String Path, OpcAttribute Attribute, Object Value, Func<OpcNodeId, OpcAddNode> Factory) item in items) {
                yield return item;
            }
            if (Definition != null) {
                // CreateDefinitionNode is passed as a delegate and not called here.
                yield return (Path: OpcBrowsePath.Reserved.Definition, Attribute: OpcAttribute.Value, Value: Definition, Factory: CreateDefinitionNode);
            }
            if (ValuePrecision != null) {
                // ValuePrecision is nullable, and the null check above guarantees that reading
                // .Value does not throw.
                yield return (Path: OpcBrowsePath.Reserved.ValuePrecision, Attribute: OpcAttribute.Value, Value: ValuePrecision.Value, Factory: CreateValuePrecisionNode);
            }
        }

    }

}
