/*
 * Null-tolerant extension accessors for the library's container interfaces. Each returns the
 * container's Content, or the type's default when the container or its content is null. The
 * node-specific overloads delegate to the generic GetContent.
 */
using System.Diagnostics;
using System.Runtime.Versioning;
using Opc.Ua;

internal static class ContainerExtensions
{
    [DebuggerStepThrough]
    public static T GetContent<T>(this Opc.DaldaNix.IOpcContainer<T> container)
    {
        if (container == null || container.Content == null)
            return default(T);
        return container.Content;
    }

    [DebuggerStepThrough]
    public static object GetContent(this Opc.DaldaNix.IOpcContainer container)
    {
        if (container == null)
            return null;
        return container.Content;
    }

    [DebuggerStepThrough]
    public static T GetContentAs<T>(this Opc.DaldaNix.IOpcContainer container)
    {
        // Returns default both for a null container and for content of another type, so the two
        // cases look alike. For example, int content requested as string yields null.
        object content = container != null ? container.Content : null;
        if (content is T typedContent)
            return typedContent;
        return default(T);
    }

    [DebuggerStepThrough]
    public static T GetNodeContentAs<T>(this Opc.DaldaNix.IOpcNodeContainer<T> container) where T : NodeState
    {
        return ContainerExtensions.GetContent<T>(container);
    }

    [DebuggerStepThrough]
    public static NodeState GetNodeState(this Opc.DaldaNix.IOpcNodeContainer<NodeState> container)
    {
        return ContainerExtensions.GetContent<NodeState>(container);
    }
}
