/*
 * Base for commands that address one attribute of one node. Every constructor except the
 * parameterless one turns its node id into an OpcNodeId and funnels into the (OpcNodeId,
 * OpcAttribute) constructor. The id may be given as bytes, Guid, int, uint or string, with or
 * without a namespace index. That constructor passes the id to the base and stores the attribute.
 * When no attribute is given, OpcAttribute.Value is used, and derived types in this assembly can
 * change the attribute later through SetAttribute.
 */
using System;


namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the base implementation of a service command operating on a node attribute.
    /// </summary>
    public abstract class OpcNodeAttributeServiceCommand : OpcNodeServiceCommand
    {
        /// <summary>
        /// Backing field for Attribute; written only through SetAttribute.
        /// </summary>
        private OpcAttribute attribute;

        protected OpcNodeAttributeServiceCommand(byte[] nodeId)
            : this(new OpcNodeId(nodeId))
        {

        }
        protected OpcNodeAttributeServiceCommand(Guid nodeId)
            : this(new OpcNodeId(nodeId))
        {

        }
        protected OpcNodeAttributeServiceCommand(int nodeId)
            : this(new OpcNodeId(nodeId))
        {

        }
        protected OpcNodeAttributeServiceCommand(uint nodeId)
            : this(new OpcNodeId(nodeId))
        {

        }
        /// <summary>
        /// A bare string is handed to OpcNodeId.FromText, unlike the string overloads with a
        /// namespace index, which pass it to the OpcNodeId constructor.
        /// </summary>
        protected OpcNodeAttributeServiceCommand(string nodeId)
            : this(OpcNodeId.FromText(nodeId))
        {

        }
        protected OpcNodeAttributeServiceCommand(byte[] nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(Guid nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(int nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(uint nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(string nodeId, OpcAttribute attribute)
            : this(OpcNodeId.FromText(nodeId), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(byte[] nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {

        }
        protected OpcNodeAttributeServiceCommand(Guid nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {

        }
        protected OpcNodeAttributeServiceCommand(int nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {

        }
        protected OpcNodeAttributeServiceCommand(uint nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {

        }
        /// <summary>
        /// Here the string and index go to the OpcNodeId constructor together, not through FromText
        /// as in the one-argument string overload.
        /// </summary>
        protected OpcNodeAttributeServiceCommand(string nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {

        }
        protected OpcNodeAttributeServiceCommand(byte[] nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(Guid nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(int nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(uint nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {

        }
        protected OpcNodeAttributeServiceCommand(string nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {

        }
        /// <summary>
        /// Defaults to the Value attribute, so every overload without an attribute addresses Value.
        /// </summary>
        protected OpcNodeAttributeServiceCommand(OpcNodeId nodeId)
            : this(nodeId, OpcAttribute.Value)
        {

        }
        /// <summary>
        /// The node id goes to the base first, then the attribute is stored through SetAttribute.
        /// </summary>
        protected OpcNodeAttributeServiceCommand(OpcNodeId nodeId, OpcAttribute attribute)
            : base(nodeId)
        {
            SetAttribute(attribute);
        }

        /// <summary>
        /// Leaves the node id to the base's parameterless constructor and the attribute at its
        /// default until a derived type in this assembly calls SetAttribute.
        /// </summary>
        private protected OpcNodeAttributeServiceCommand()
        {
            
        }

        /// <summary>
        /// Gets the operand attribute.
        /// </summary>
        public OpcAttribute Attribute
        {
            get
            {
                return attribute;
            }
        }
        /// <summary>
        /// private protected limits writes to derived types inside this assembly; the value is
        /// stored without any check.
        /// </summary>
        private protected void SetAttribute(OpcAttribute value)
        {
            attribute = value;
        }
    }
}
