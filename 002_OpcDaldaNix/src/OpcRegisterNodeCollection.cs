/*
 * Holds register-node commands; the internal constructor turns each ID of an Opc.Ua
 * NodeIdCollection into one OpcRegisterNode, in the same order.
 */
using System.Collections.ObjectModel;

using Opc.Ua;

namespace Opc.DaldaNix {
    public class OpcRegisterNodeCollection : Collection<OpcRegisterNode> {
        public OpcRegisterNodeCollection() {

        }

        internal OpcRegisterNodeCollection(NodeIdCollection nodeIdsToRegister) {
            ArgumentValidator.Check(
                nodeIdsToRegister,
                StringTable.Lookup(414791244),
                false
            );

            // IDs are added as they stand, one command per ID, and duplicates are kept.
            foreach (var nodeIdToRegister in nodeIdsToRegister) {
                var registerNode = new OpcRegisterNode(nodeIdToRegister);
                Add(registerNode);
            }
        }
    }
}
