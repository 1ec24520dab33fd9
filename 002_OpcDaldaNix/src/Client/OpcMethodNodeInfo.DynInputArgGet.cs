using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Client {

    /// <summary>
    /// Represents information that belongs to an OPC method node.
    /// </summary>
    public partial class OpcMethodNodeInfo : OpcNodeInfo {

        /// <summary>
        /// Yields the argument descriptions stored in every HasProperty child whose name equals the
        /// given name. Each match costs one read of its value attribute.
        /// </summary>
        internal IEnumerable<OpcArgumentInfo> DynInputArgGet(string argumentName) {
            var methodContext = this.Context;

            // Finds the property nodes of the method using their name.
            foreach (var currentProperty in this.Children(OpcReferenceType.HasProperty)) {
                if (currentProperty.Name.Value != argumentName)
                    continue;

                // Reads the value of the property node as an array of arguments.
                var argumentsValue = this.Context.Client.ReadNode(currentProperty.NodeId, OpcAttribute.Value);
                // A value that is not an argument array, including null, yields nothing for that
                // property without raising an error.
                var argumentArray = argumentsValue.Value as OpcArgument[];

                if (argumentArray != null) {
                    // Returns the arguments as a collection with the method context.
                    for (var i = 0; i < argumentArray.Length; i++) {
                        // Every argument carries the method's context, so it points back to this
                        // method.
                        yield return new OpcArgumentInfo(
                                methodContext,
                                ContainerUnwrapper.ContentOrDefault<Argument>(argumentArray[i]));
                    }
                }
            }
        }
    }
}
