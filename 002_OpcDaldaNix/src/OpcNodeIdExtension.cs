using System.Diagnostics;
using static Opc.DaldaNix.OpcContainerExtensions;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides extensions for the <see cref="Opc.Ua.ExpandedNodeId"/>
    /// and <see cref="OpcNodeId"/> classes.
    /// </summary>
    internal static class OpcNodeIdExtension
    {
        /// <summary>
        /// Returns a fixed <see cref="OpcNodeId"/> based on this node identifier.
        /// </summary>
        /// <param name="nodeId">The node id to be converted to a fixed node id.</param>
        /// <returns>
        /// A <see cref="OpcNodeId"/> fixed node id based on this node id.
        /// </returns>
        [DebuggerStepThrough]
        public static OpcNodeId AsFixed(this Opc.Ua.NodeId nodeId)
        {
            // A null UA node id gives a null result instead of an exception, so callers can pass
            // ids that may be absent.
            if (nodeId == null)
            {
                return null;
            }

            OpcNodeId opcNodeId = new OpcNodeId(nodeId);
            return opcNodeId.AsFixed();
        }

        /// <summary>
        /// Returns a presenter <see cref="OpcNodeId"/> based on this node identifier.
        /// </summary>
        /// <param name="nodeId">The node id to be converted to a presenter node id.</param>
        /// <returns>
        /// A <see cref="OpcNodeId"/> presenter node id based on this node id.
        /// </returns>
        [DebuggerStepThrough]
        public static OpcNodeId AsPresenter(this Opc.Ua.NodeId nodeId)
        {
            if (nodeId == null)
            {
                return null;
            }

            // The null name path and false flag go to the constructor unchanged; unlike the fixed
            // and placeholder forms, no further conversion follows.
            return new OpcNodeId(nodeId, null, false);
        }

        /// <summary>
        /// Returns a placeholder <see cref="OpcNodeId"/> based on this node identifier.
        /// </summary>
        /// <param name="nodeId">The node id to be converted to a placeholder node id.</param>
        /// <returns>
        /// A <see cref="OpcNodeId"/> placeholder node id based on this node id.
        /// </returns>
        [DebuggerStepThrough]
        public static OpcNodeId AsPlaceholder(this Opc.Ua.NodeId nodeId)
        {
            // Null maps to null here as well, matching the other conversions.
            if (nodeId == null)
            {
                return null;
            }

            OpcNodeId opcNodeId = new OpcNodeId(nodeId);
            return opcNodeId.AsPlaceholder();
        }

        [DebuggerStepThrough]
        public static OpcNodeId GetNodeId(this Opc.Ua.NodeId nodeId)
        {
            // Null comes back both for a null UA node id and for a Handle holding anything other
            // than an OpcNodeId.
            return nodeId?.Handle as OpcNodeId;
        }

        public static Opc.Ua.NodeId GetUaNodeId(this OpcNodeId nodeId)
        {
            // The explicit interface cast selects the NodeId content; GetUaExpandedNodeId below
            // uses the same pattern to get the ExpandedNodeId form.
            return ((IOpcContainer<Opc.Ua.NodeId>)nodeId).GetContent();
        }

        public static Opc.Ua.ExpandedNodeId GetUaExpandedNodeId(this OpcNodeId nodeId)
        {
            return ((IOpcContainer<Opc.Ua.ExpandedNodeId>)nodeId).GetContent();
        }

        /// <summary>
        /// Returns this node identifier as the specified type, or null if it is none.
        /// </summary>
        /// <typeparam name="T">The type (for example a container) to view the identifier as.</typeparam>
        /// <param name="nodeId">The node id to be viewed as <typeparamref name="T"/>.</param>
        /// <returns>
        /// The <paramref name="nodeId"/> as <typeparamref name="T"/>, or null.
        /// </returns>
        public static T As<T>(this OpcNodeId nodeId) where T : class
        {
            return nodeId as T;
        }
    }
}
