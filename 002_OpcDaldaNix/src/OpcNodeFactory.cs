using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static class OpcNodeFactory
    {
        /// <summary>
        /// Checks run in order and the first match wins. Null content gives null.
        /// </summary>
        public static IOpcNode Create(NodeState content)
        {
            if (content == null)
            {
                return null;
            }

            if (content is BaseEventState)
            {
                return new OpcEventNode((BaseEventState)content);
            }

            if (content is FolderState)
            {
                return new OpcFolderNode((FolderState)content);
            }

            if (content is BaseDataVariableState)
            {
                return new OpcDataVariableNode((BaseDataVariableState)content);
            }

            Type nodeGenericType = null;

            if (content.GetType().IsSubclassOf(typeof(BaseDataVariableState<>)))
            {
                var contentGenericArguments = content.GetType().GetGenericArguments();
                nodeGenericType = typeof(OpcDataVariableNode<>).MakeGenericType(contentGenericArguments);
            }

            if (nodeGenericType != null)
            {
                // Activator picks the constructor that takes the content state as its single
                // argument.
                return (IOpcNode)Activator.CreateInstance(nodeGenericType, content);
            }

            // Any state not matched above is wrapped in a plain OpcNode.
            return new OpcNode(content);
        }
    }
}
