using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies that a member is not a member of the node type that its class describes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class OpcNodeTypeIgnoreMemberAttribute : Attribute
    {
    }
}
