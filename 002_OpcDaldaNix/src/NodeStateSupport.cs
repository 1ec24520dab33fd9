using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the node id handles and the deep change mask handling used by <see cref="OpcNode"/>.
    /// </summary>
    internal static class NodeStateSupport
    {
        #region NodeId Handles

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> attached to the handle of the node id, if any.
        /// </summary>
        internal static OpcNodeId GetOpcNodeIdHandle(this NodeId nodeId) =>
            nodeId?.Handle as OpcNodeId;

        /// <summary>
        /// Converts the node id to an <see cref="OpcNodeId"/> marked as derived from a name (flag two).
        /// </summary>
        internal static OpcNodeId ToSecondaryOpcNodeId(this NodeId nodeId) =>
            nodeId == null ? null : ((OpcNodeId)nodeId).SetFlagTwo();

        /// <summary>
        /// Gets the node id as the container type requested, or null.
        /// </summary>
        internal static T To<T>(this OpcNodeId nodeId) where T : class =>
            nodeId as T;

        /// <summary>
        /// Gets the context as the type requested, or null.
        /// </summary>
        internal static T To<T>(this OpcContext context) where T : class =>
            context as T;

        /// <summary>
        /// Converts the qualified name to an <see cref="OpcName"/>.
        /// </summary>
        internal static OpcName ToOpc(this QualifiedName name) =>
            name;

        /// <summary>
        /// Converts the qualified name to an <see cref="OpcName"/>.
        /// </summary>
        internal static OpcName ToOpcValue(this QualifiedName name) =>
            name;

        #endregion

        /// <summary>
        /// Gets the system context of the stack the context stands for.
        /// </summary>
        internal static ISystemContext Implementation(this OpcContext context) =>
            context.ContentOrDefault();

        #region Change Masks

        internal static void ClearChangeMasks(this NodeState node, OpcContext context) =>
            node.ClearChangeMasks(context.ContentOrDefault(), false);

        internal static void ClearChangeMasksDeep(this NodeState node, OpcContext context, bool recursive) =>
            node.ClearChangeMasks(context.ContentOrDefault(), recursive);

        internal static void PerformChangeMasksDeep(this NodeState node, OpcContext context, OpcNodeChanges changes, bool recursive)
        {
            var masks = NodeStateChangeMasks.None;
            if ((changes & OpcNodeChanges.Children) != 0) masks |= NodeStateChangeMasks.Children;
            if ((changes & OpcNodeChanges.References) != 0) masks |= NodeStateChangeMasks.References;
            if ((changes & OpcNodeChanges.Value) != 0) masks |= NodeStateChangeMasks.Value;
            if ((changes & OpcNodeChanges.NonValue) != 0) masks |= NodeStateChangeMasks.NonValue;
            if ((changes & OpcNodeChanges.Deleted) != 0) masks |= NodeStateChangeMasks.Deleted;

            node.ChangeMasks |= masks;
            if (!recursive)
                return;

            var children = new List<BaseInstanceState>();
            node.GetChildren(context.ContentOrDefault(), children);
            foreach (var child in children)
                child.PerformChangeMasksDeep(context, changes, true);
        }

        #endregion
    }

    /// <summary>
    /// Adapts a <see cref="NodeState"/> that has no <see cref="OpcNode"/> wrapper to <see cref="IOpcNodeInfo"/>:
    /// the light node info of the state.
    /// </summary>
    internal sealed class NodeStateInfo : OpcNodeLight
    {
        internal NodeStateInfo(NodeState node)
            : base(node)
        {
        }
    }
}
