using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies which members of a node class are members of its node type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class OpcNodeTypeMembersAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeTypeMembersAttribute"/> class.
        /// </summary>
        /// <param name="origins">The origins of the members.</param>
        public OpcNodeTypeMembersAttribute(OpcMemberOrigins origins)
        {
            this.Origins = origins;
        }

        /// <summary>
        /// Gets the origins of the members.
        /// </summary>
        public OpcMemberOrigins Origins { get; }
    }
}
