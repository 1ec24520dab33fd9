/*
 * Unwraps the object held by an IOpcContainer without throwing on missing input. A null container
 * or null content gives null or default(T). The non-generic-container GetContent<T> also returns
 * default when the content is not a T. Both GetNodeState overloads cast the node container to
 * IOpcContainer<T> and reuse the generic path.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides extension methods for the <see cref="IOpcContainer"/> and generic
    /// <see cref="IOpcContainer&lt;T&gt;"/> interfaces.
    /// </summary>
    internal static class OpcContainerExtensions
    {
        [DebuggerStepThrough]
        public static T GetContent<T>(this IOpcContainer<T> container)
        {
            // Content is read twice here, once for the null test and once for the result.
            if (container == null || container.Content == null)
            {
                return default(T);
            }

            return container.Content;
        }

        [DebuggerStepThrough]
        public static object GetContent(this IOpcContainer container)
        {
            if (container == null)
            {
                return null;
            }

            return container.Content;
        }
        [DebuggerStepThrough]
        public static T GetContent<T>(this IOpcContainer container)
        {
            // For a null container, ?. gives null, which then falls through to the default return.
            var content = container?.Content;

            // The type pattern fails on null, so null content also gives default(T), for example 0
            // for int.
            if (content is T value)
            {
                return value;
            }

            return default(T);
        }

        [DebuggerStepThrough]
        public static T GetNodeState<T>(this IOpcNodeContainer<T> container)
            where T : NodeState
        {
            return ((IOpcContainer<T>)container).GetContent<T>();
        }
        [DebuggerStepThrough]
        public static NodeState GetNodeState(this IOpcNodeContainer<NodeState> container)
        {
            return ((IOpcContainer<NodeState>)container).GetContent<NodeState>();
        }
    }
}
