using System;
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a register node command in the 
    ///   <see cref="OpcRegisterNodeCollection" />. 
    /// </summary>
    [DebuggerDisplay("Register.Node: {NodeId}")]
    public class OpcRegisterNode : OpcNodeServiceCommand
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcRegisterNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///   The <see cref="OpcNodeId" /> of an <see cref="OpcNode" />
        ///   on the <see cref="OpcClient" />.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        public OpcRegisterNode(OpcNodeId nodeId) :
            base(nodeId)
        {
        }


        /// <summary>
        /// Returns null when the command carries no node id, instead of letting Resolve fail. The
        /// null-conditional also covers Resolve returning null.
        /// </summary>
        internal Opc.Ua.NodeId ResolveNodeId(IOpcNamespaceResolver resolver)
        {
            OpcNodeId nodeId = this.NodeId;

            if (nodeId is null)
            {
                return null;
            }

            // The resolved id is unwrapped to the stack NodeId through its container interface.
            // This depends on Resolve returning a type that implements IOpcContainer<NodeId>;
            // otherwise the cast throws.
            return ((IOpcContainer<Opc.Ua.NodeId>)nodeId.Resolve(resolver))?.Content;
        }
    }

    /// <summary>
    ///   Represents a collection of register node commands
    ///   (<see cref="OpcRegisterNode" />). 
    /// </summary>
    public class OpcRegisterNodeCollection :
        System.Collections.ObjectModel.Collection<OpcRegisterNode>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcRegisterNodeCollection" /> class.
        /// </summary>
        public OpcRegisterNodeCollection() { }


        /// <summary>
        /// Builds commands from a stack id list, one command per id, keeping the source order.
        /// </summary>
        internal OpcRegisterNodeCollection(Opc.Ua.NodeIdCollection nodeIds)
        {
            // The parameter is reported as "list", not as nodeIds, in the thrown exception.
            Guard.ThrowIfNullDeep(nodeIds, "list", false);

            foreach (Opc.Ua.NodeId nodeId in nodeIds)
            {
                // A NodeId is passed where OpcNodeId is expected, which relies on an implicit
                // conversion. Null elements reach the base constructor, and its documentation says
                // it throws on a null id.
                var command = new OpcRegisterNode(nodeId);
                this.Add(command);
            }
        }
    }
}
