using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the identifier (in the namespace of the OPC UA specification) of the node type a node class stands for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class OpcNodeTypeAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeTypeAttribute"/> class for the numeric identifier specified.
        /// </summary>
        /// <param name="id">The numeric identifier of the node type.</param>
        public OpcNodeTypeAttribute(uint id)
        {
            this.Id = new OpcNodeId(id);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the description of the node type.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets the identifier of the node type.
        /// </summary>
        public OpcNodeId Id { get; }

        #endregion
    }
}
