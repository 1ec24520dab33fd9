using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies that a member of a node type is optional.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class OpcNodeTypeOptionalMemberAttribute : Attribute
    {
    }
}
