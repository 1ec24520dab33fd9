/*
 * Bridges OPC UA NodeState objects and this library's IOpcNode wrappers, in both directions. It
 * also pushes access levels and write masks down a node tree, and clears or raises change masks
 * through the ISystemContext carried by an OpcContext. EnsureAwaitingProxy marks a freshly built
 * NodeState as waiting for a proxy rather than already proxied. The nested node classes call it in
 * their constructors right after handing the parent's state to the base class.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static class OpcNodeExtension
    {
        /* BEGIN GetNode, GetParentNode */

        [DebuggerStepThrough]
        public static IOpcNode GetNode(this NodeState node)
        {
            // A NodeState that itself implements IOpcNode is returned as is; otherwise its Handle
            // is used. The result is null for a null node or a Handle that is not an IOpcNode.
            return (node is IOpcNode ? (IOpcNode)node : node?.Handle) as IOpcNode;
        }

        [DebuggerStepThrough]
        public static NodeState GetNodeState(this IOpcNode node)
        {
            // Covers nodes that are a NodeState directly or hold one as an IOpcNodeContainer of
            // NodeState; for any other node the container lookup receives null.
            return (node as NodeState) ?? OpcContainerExtensions.GetNodeState(node as IOpcNodeContainer<NodeState>);
        }

        [DebuggerStepThrough]
        public static IOpcNode GetParentNode(this NodeState node)
        {
            // Yields null when the state is null or has no IOpcNode wrapper, because GetNode then
            // returns null.
            return node.GetNode()?.Parent;
        }

        [DebuggerStepThrough]
        public static T EnsureAwaitingProxy<T>(this T node)
            where T : NodeState
        {
            if (node != null)
            {
                var states = node.ContaineeStates;

                // Clears Proxied and sets AwaitingProxy while keeping every other flag; for
                // example, a state of Proxied alone becomes AwaitingProxy alone.
                states &= ~OpcContaineeStates.Proxied;
                states |= OpcContaineeStates.AwaitingProxy;

                node.ContaineeStates = states;
            }

            return node;
        }

        [DebuggerStepThrough]
        public static NodeState GetParentNodeState(this IOpcNode node)
        {
            if (node == null)
            {
                return null;
            }

            return node.Parent.GetNodeState();
        }

        /* END GetNode, GetParentNode */

        /* BEGIN SetAccessLevel, SetUserAccessLevel, SetWriteMask, SetUserWriteMask */

        public static void SetAccessLevel(this BaseVariableState node, byte accessLevel, bool recursive = true)
        {
            node.AccessLevel = accessLevel;

            if (recursive)
            {
                // Recursion continues only through variable children. A non-variable child ends
                // the walk on its branch, so variables beneath it keep their old level.
                foreach (var childNode in node.GetChildren())
                {
                    if (childNode is BaseVariableState)
                    {
                        SetAccessLevel((BaseVariableState)childNode, accessLevel, recursive: true);
                    }
                }
            }
        }

        public static void SetUserAccessLevel(this BaseVariableState node, byte accessLevel, bool recursive = true)
        {
            node.UserAccessLevel = accessLevel;

            if (recursive)
            {
                foreach (var childNode in node.GetChildren())
                {
                    if (childNode is BaseVariableState)
                    {
                        SetUserAccessLevel((BaseVariableState)childNode, accessLevel, recursive: true);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the access-level setters, the write-mask walks visit every child whatever its
        /// node kind.
        /// </summary>
        public static void SetUserWriteMask(this NodeState node, AttributeWriteMask mask, bool recursive = true)
        {
            node.UserWriteMask = mask;

            if (recursive)
            {
                foreach (var childNode in node.GetChildren())
                {
                    SetUserWriteMask(childNode, mask, recursive: true);
                }
            }
        }

        public static void SetWriteMask(this NodeState node, AttributeWriteMask mask, bool recursive = true)
        {
            node.WriteMask = mask;

            if (recursive)
            {
                foreach (var childNode in node.GetChildren())
                {
                    SetWriteMask(childNode, mask, recursive: true);
                }
            }
        }

        /* END SetAccessLevel, SetUserAccessLevel, SetWriteMask, SetUserWriteMask */

        /* BEGIN ApplyChanges, UpdateChanges */

        public static void ApplyChanges(this NodeState node, OpcContext context) =>
            ApplyChanges(node, context, false);

        public static void ApplyChanges(this NodeState node, OpcContext context, bool recursive)
        {
            Guard.NotNull(node, MC.Q(""), false);
            Guard.NotNull(context, MC.Q(""), false);

            // The recursive flag is passed straight to ClearChangeMasks, so children are cleared
            // too when it is set.
            node.ClearChangeMasks(context.GetContent<ISystemContext>(), recursive);
        }

        public static void UpdateChanges(this NodeState node, OpcContext context, OpcNodeChanges changes) =>
            UpdateChanges(node, context, changes, false);

        public static void UpdateChanges(this NodeState node, OpcContext context, OpcNodeChanges changes, bool recursive)
        {
            Guard.NotNull(node, MC.Q(""), false);
            Guard.NotNull(context, MC.Q(""), false);

            // OpcNodeChanges is cast directly to NodeStateChangeMasks, so its flag values must
            // match the SDK's masks bit for bit.
            node.PerformChangeMasks(context.GetContent<ISystemContext>(), (NodeStateChangeMasks)changes, recursive);
        }

        /* END ApplyChanges, UpdateChanges */
    }
}
