using System;

namespace Opc.DaldaNix
{
    public partial class OpcNode
    {
        /// <summary>
        /// Determines whether the type is a node type: a concrete node class marked with a node type id.
        /// </summary>
        internal static bool IsNodeType(Type type)
        {
            return type != null
                && !type.IsAbstract
                && typeof(IOpcNode).IsAssignableFrom(type)
                && AttributeHelper.IsDefined<OpcNodeTypeAttribute>(type);
        }
    }
}
