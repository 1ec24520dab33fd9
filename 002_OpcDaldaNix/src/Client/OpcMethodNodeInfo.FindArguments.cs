using System.Collections.Generic;

namespace Opc.DaldaNix.Client {
    /// <summary>
    ///   Represents an OPC UA method which provides access to its values.
    /// </summary>
    public partial class OpcMethodNodeInfo : OpcNodeInfo {
        /// <summary>
        ///   Finds the arguments of the method stored in the properties with the
        ///   specified name.
        /// </summary>
        /// <param name="name">
        ///   The name of the property holding the arguments.
        /// </param>
        /// <returns>
        ///   A collection of <see cref="OpcArgumentInfo"/> objects containing
        ///   the method argument information.
        /// </returns>
        public IEnumerable<OpcArgumentInfo> FindArguments(string name) {
            var context = Context;
            // Every HasProperty child whose name matches is read, so several properties sharing
            // the name contribute all their arguments in child order.
            foreach (var node in Children(OpcReferenceType.HasProperty)) {
                if (node.Name.Value == name) {
                    // Each matching property costs one value read on the client session at the
                    // time it is enumerated.
                    var value = Context.Client.ReadNode(node.NodeId, OpcAttribute.Value);
                    // A value that is not an OpcArgument array, such as null or another type, is
                    // skipped without error.
                    if (value.Value is OpcArgument[] arguments) {
                        for (int i = 0; i < arguments.Length; i++) {
                            var argument = ContainerResolver.Resolve<Opc.Ua.Argument>(arguments[i]);
                            yield return new OpcArgumentInfo(context, argument);
                        }
                    }
                }
            }
        }
    }
}
