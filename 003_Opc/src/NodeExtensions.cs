/*
 * Extension methods that bridge the library's node wrappers and contexts to the underlying Opc.Ua
 * NodeState model. The change-mask helpers guard against null, unwrap the OpcContext into its
 * ISystemContext content, and hand off to the stack's NodeState methods. The conversion helpers
 * map in both directions: an IOpcNode is either the NodeState itself or is held in its Handle, and
 * a NodeState is either the node itself or comes from an IOpcNodeContainer. The access-level and
 * write-mask setters assign a value to the node and, when validateChildren is true, recurse
 * through GetChildren.
 */
using System.Diagnostics;

using Opc.Ua;
using Opc.DaldaNix;

static class NodeExtensions
{
    internal static void ClearChanges(this NodeState node, OpcContext context)
    {
        // Calls the four-argument overload with validateChildren set to false.
        node.ClearChangeMasks(context, false);
    }

    internal static void ClearChangeMasks(this NodeState node, OpcContext context, bool validateChildren)
    {
        Guard.ThrowIfNullDeep(node, nameof(node), false);
        Guard.ThrowIfNullDeep(context, nameof(context), false);

        node.ClearChangeMasks(ContainerExtensions.GetContent<ISystemContext>(context), validateChildren);
    }

    [DebuggerStepThrough]
    internal static IOpcNode ToOpcNode(this NodeState node)
    {
        // The direct cast is tried first, then Handle; a null node yields null.
        return node as IOpcNode ?? node?.Handle as IOpcNode;
    }

    [DebuggerStepThrough]
    internal static NodeState ToNodeState(this IOpcNode node)
    {
        return node as NodeState ?? ContainerExtensions.GetNodeState(node as IOpcNodeContainer<NodeState>);
    }

    [DebuggerStepThrough]
    internal static IOpcNode GetParentNode(this NodeState node)
    {
        return node.ToOpcNode()?.Parent;
    }

    [DebuggerStepThrough]
    internal static NodeState GetParentState(this IOpcNode node)
    {
        return node?.Parent.ToNodeState();
    }

    internal static void SetAccessLevel(this BaseVariableState node, byte accessLevel, bool validateChildren)
    {
        node.AccessLevel = accessLevel;

        if (validateChildren)
        {
            foreach (var childNode in node.GetChildren())
            {
                // Recursion continues only through variable children, so a non-variable child and
                // everything beneath it keep their access level.
                if (childNode is BaseVariableState childVariableNode)
                {
                    childVariableNode.SetAccessLevel(accessLevel, true);
                }
            }
        }
    }

    internal static void SetUserAccessLevel(this BaseVariableState node, byte userAccessLevel, bool validateChildren)
    {
        node.UserAccessLevel = userAccessLevel;

        if (validateChildren)
        {
            foreach (var childNode in node.GetChildren())
            {
                if (childNode is BaseVariableState childVariableNode)
                {
                    childVariableNode.SetUserAccessLevel(userAccessLevel, true);
                }
            }
        }
    }

    internal static void SetUserWriteMask(this NodeState node, AttributeWriteMask userWriteMask, bool validateChildren)
    {
        node.UserWriteMask = userWriteMask;

        if (validateChildren)
        {
            foreach (var childNode in node.GetChildren())
            {
                // Unlike the access-level setters, write masks reach every child whatever its
                // type.
                childNode.SetUserWriteMask(userWriteMask, true);
            }
        }
    }

    internal static void SetWriteMask(this NodeState node, AttributeWriteMask writeMask, bool validateChildren)
    {
        node.WriteMask = writeMask;

        if (validateChildren)
        {
            foreach (var childNode in node.GetChildren())
            {
                childNode.SetWriteMask(writeMask, true);
            }
        }
    }

    internal static void PerformChanges(this NodeState node, OpcContext context, OpcNodeChanges changedWhat)
    {
        node.PerformChangeMasks(context, changedWhat, false);
    }

    internal static void PerformChangeMasks(this NodeState node, OpcContext context, OpcNodeChanges changedWhat, bool validateChildren)
    {
        Guard.ThrowIfNullDeep(node, nameof(node), false);
        Guard.ThrowIfNullDeep(context, nameof(context), false);

        // The cast reinterprets the numeric enum value, so OpcNodeChanges members must carry the
        // same bit values as NodeStateChangeMasks.
        node.PerformChangeMasks(ContainerExtensions.GetContent<ISystemContext>(context), (NodeStateChangeMasks)changedWhat, validateChildren);
    }
}
