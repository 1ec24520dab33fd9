/*
 * Describes one node and attribute to read. The constructors only forward to the base class.
 * ToReadValueId turns the pair into the item used in an Opc.Ua read request.
 */
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
	/// <summary>
	/// Represents a target node and attribute to perform a read operation against.
	/// </summary>
	[DebuggerDisplay("Read.Node: {NodeId}:{Attribute}")]
	public class OpcReadNode : OpcNodeAttributeCommand
	{
		/// <summary>
		/// When no attribute is given, the base class picks OpcAttribute.Value.
		/// </summary>
		public OpcReadNode(OpcNodeId nodeId) : base(nodeId)
		{
		}

		public OpcReadNode(string nodeId) : base(nodeId)
		{
		}

		public OpcReadNode(int nodeId) : base(nodeId)
		{
		}

		public OpcReadNode(string nodeId, int namespaceIndex) : base(nodeId, namespaceIndex)
		{
		}

		public OpcReadNode(int nodeId, int namespaceIndex) : base(nodeId, namespaceIndex)
		{
		}

		public OpcReadNode(OpcNodeId nodeId, OpcAttribute attribute) : base(nodeId, attribute)
		{
		}

		public OpcReadNode(string nodeId, OpcAttribute attribute) : base(nodeId, attribute)
		{
		}

		public OpcReadNode(int nodeId, OpcAttribute attribute) : base(nodeId, attribute)
		{
		}

		public OpcReadNode(string nodeId, int namespaceIndex, OpcAttribute attribute) : base(nodeId, namespaceIndex, attribute)
		{
		}

		public OpcReadNode(int nodeId, int namespaceIndex, OpcAttribute attribute) : base(nodeId, namespaceIndex, attribute)
		{
		}

        /// <summary>
        /// Casts the node id to Opc.Ua.NodeId and the attribute enum to its numeric attribute id.
        /// The other ReadValueId fields keep their defaults.
        /// </summary>
        internal Opc.Ua.ReadValueId ToReadValueId()
        {
            return new Opc.Ua.ReadValueId()
            {
                NodeId = (Opc.Ua.NodeId)this.NodeId,
                AttributeId = (uint)this.Attribute
            };
        }
    }
}
