/*
 * Wraps an OPC UA NodeState in the matching library node type. It tries an event, then a folder,
 * then a non-generic data variable, then a generic data variable, and falls back to a plain
 * OpcNode. A null state gives null.
 */
using System;
using System.Reflection;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static class OpcNodeFactory
    {
        public static IOpcNode Create(NodeState content)
        {
            if (content == null)
            {
                return null;
            }

            // Event and folder states are matched before any data-variable check, so those kinds
            // never reach the generic path.
            if (content is BaseEventState)
            {
                return new OpcEventNode((BaseEventState)content);
            }

            if (content is FolderState)
            {
                return new OpcFolderNode((FolderState)content);
            }

            // Only data variables without a generic BaseDataVariableState ancestor take this
            // branch.
            if (content is BaseDataVariableState && GetGenericDataVariableType(content.GetType()) == null)
            {
                return new OpcDataVariableNode((BaseDataVariableState)content);
            }

            Type nodeGenericType = null;

            var genericDataVariableType = GetGenericDataVariableType(content.GetType());

            if (genericDataVariableType != null)
            {
                var contentGenericArguments = genericDataVariableType.GetGenericArguments();
                // For example, content deriving from BaseDataVariableState<int> yields
                // OpcDataVariableNode<int>.
                nodeGenericType = typeof(OpcDataVariableNode<>).MakeGenericType(contentGenericArguments);
            }

            if (nodeGenericType != null)
            {
                // Activator picks the internal constructor that takes the content state as its
                // single argument.
                return (IOpcNode)Activator.CreateInstance(nodeGenericType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { content }, null);
            }

            return new OpcNode(content);
        }

        private static Type GetGenericDataVariableType(Type type)
        {
            // Walks up the base-type chain so subclasses of a closed BaseDataVariableState are
            // found too. The nearest generic match is returned, or null if there is none.
            for (; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BaseDataVariableState<>))
                {
                    return type;
                }
            }

            return null;
        }
    }
}
