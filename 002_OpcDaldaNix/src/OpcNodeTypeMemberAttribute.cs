using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Marks a field or property of a node class as a member of its node type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class OpcNodeTypeMemberAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the description of the member.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the name of the member, used instead of the name of the field or property.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the member, used instead of the declared type of the field or property.
        /// </summary>
        public Type Type { get; set; }
    }
}
