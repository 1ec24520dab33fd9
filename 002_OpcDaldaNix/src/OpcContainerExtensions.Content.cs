using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static partial class OpcContainerExtensions
    {
        // The members callers in this namespace call under these names (they also stand on the
        // class of the same name in the global namespace, which this class hides here).

        [DebuggerStepThrough]
        public static T ContentOrDefault<T>(this IOpcContainer<T> container)
        {
            return container == null ? default(T) : container.Content;
        }

        [DebuggerStepThrough]
        public static object ContentOrDefault(this IOpcContainer container)
        {
            return container?.Content;
        }

        [DebuggerStepThrough]
        public static T ContentAs<T>(this IOpcContainer container)
        {
            return container?.Content is T content ? content : default(T);
        }

        /// <summary>
        /// Passes the container on as the type named (a cast).
        /// </summary>
        [DebuggerStepThrough]
        public static T AsNotNull<T>(this IOpcContainer container)
        {
            return (T)container;
        }

        [DebuggerStepThrough]
        public static T NodeContent<T>(this IOpcNodeContainer<T> contents) where T : NodeState
        {
            return ContentOrDefault<T>(contents);
        }

        [DebuggerStepThrough]
        public static NodeState NodeStateContent(this IOpcNodeContainer<NodeState> contents)
        {
            return ContentOrDefault<NodeState>(contents);
        }
    }
}
