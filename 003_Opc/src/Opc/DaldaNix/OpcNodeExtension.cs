/*
 * Extension methods that bridge SDK NodeState objects and IOpcNode wrappers. They clear or raise
 * change masks using the system context held by an OpcContext, translate between a node and its
 * wrapper, and push access levels and write masks down to a node's children.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static class OpcNodeExtension
    {
        public static void ApplyChanges(this NodeState node, OpcContext context)
        {
            // Defaults to non-recursive, so only this node's change masks are cleared.
            node.ApplyChanges(context, false);
        }

        public static void ApplyChanges(this NodeState node, OpcContext context, bool recursive)
        {
            Opc.ThrowIfNull(node, nameof(node));
            Opc.ThrowIfNull(context, nameof(context));

            // Unwraps the SDK system context from the OpcContext container and clears the node's
            // change masks, marking its pending changes as applied.
            node.ClearChangeMasks(((IOpcContainer<ISystemContext>) context).GetContent(), recursive);
        }

        [DebuggerStepThrough]
        public static IOpcNode GetNode(this NodeState node)
        {
            // A NodeState that itself implements IOpcNode is returned directly. Otherwise its
            // Handle is tried, and null results when neither one is an IOpcNode.
            return node as IOpcNode ?? node?.Handle as IOpcNode;
        }

        [DebuggerStepThrough]
        public static NodeState GetNodeState(this IOpcNode node)
        {
            // Returns the node itself if it is a NodeState; otherwise it asks the node, seen as a
            // NodeState container, for its state.
            return node as NodeState ?? OpcContainerExtensions.GetNodeState(node as IOpcNodeContainer<NodeState>);
        }

        [DebuggerStepThrough]
        public static IOpcNode GetParentNode(this NodeState node)
        {
            return node?.GetNode()?.Parent;
        }

        [DebuggerStepThrough]
        public static NodeState GetParentNodeState(this IOpcNode node)
        {
            return node?.Parent.GetNodeState();
        }

        public static void SetAccessLevel(this BaseVariableState node, byte accessLevel, bool recursive = true)
        {
            node.AccessLevel = accessLevel;

            if (recursive) {
                // The recursive call keeps the default recursive value of true, so the whole
                // subtree is reached, but only through children that are BaseVariableState.
                // Descendants below any other kind of child keep their level.
                foreach (var child in node.GetChildren()) {
                    if (child is BaseVariableState childNode)
                        childNode.SetAccessLevel(accessLevel);
                }
            }
        }

        public static void SetUserAccessLevel(this BaseVariableState node, byte accessLevel, bool recursive = true)
        {
            node.UserAccessLevel = accessLevel;

            if (recursive) {
                foreach (var child in node.GetChildren()) {
                    if (child is BaseVariableState childNode)
                        childNode.SetUserAccessLevel(accessLevel);
                }
            }
        }

        public static void SetUserWriteMask(this NodeState node, AttributeWriteMask mask, bool recursive = true)
        {
            node.UserWriteMask = mask;

            if (recursive) {
                // Unlike the access-level methods, every child NodeState is updated, recursing
                // through the whole subtree.
                foreach (var child in node.GetChildren()) {
                    child.SetUserWriteMask(mask);
                }
            }
        }

        public static void SetWriteMask(this NodeState node, AttributeWriteMask mask, bool recursive = true)
        {
            node.WriteMask = mask;

            if (recursive) {
                foreach (var child in node.GetChildren()) {
                    child.SetWriteMask(mask);
                }
            }
        }

        public static void UpdateChanges(this NodeState node, OpcContext context, OpcNodeChanges changes)
        {
            node.UpdateChanges(context, changes, false);
        }

        public static void UpdateChanges(this NodeState node, OpcContext context, OpcNodeChanges changes,
            bool recursive)
        {
            Opc.ThrowIfNull(node, nameof(node));
            Opc.ThrowIfNull(context, nameof(context));

            // The cast keeps the numeric flag bits, so each OpcNodeChanges value is read as the
            // NodeStateChangeMasks bit with the same number. PerformChangeMasks then reports those
            // changes through the unwrapped system context.
            node.PerformChangeMasks(((IOpcContainer<ISystemContext>) context).GetContent(), (NodeStateChangeMasks) changes, recursive);
        }
    }
}
