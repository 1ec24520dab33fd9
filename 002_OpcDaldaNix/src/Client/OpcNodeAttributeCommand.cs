/*
 * Holds the node id and the attribute that a node command works on, as the shared base for reads
 * and writes. Every overload turns its string or int id, with an optional namespace index, into an
 * OpcNodeId. Each one then ends in the constructor that takes an OpcNodeId and an attribute.
 */
namespace Opc.DaldaNix.Client
{
	/// <summary>
	/// Represents the base class for all commands performing operations on a node and a specific attribute.
	/// </summary>
	public abstract class OpcNodeAttributeCommand : OpcNodeCommand
	{
		OpcAttribute m_attribute;

		/// <summary>
		/// Overloads that take no attribute default to OpcAttribute.Value and reach the
		/// two-argument constructor through this chain.
		/// </summary>
		protected OpcNodeAttributeCommand(OpcNodeId nodeId)
			: this(nodeId, OpcAttribute.Value)
		{
		}

		protected OpcNodeAttributeCommand(string nodeId)
			: this(new OpcNodeId(nodeId))
		{
		}

		protected OpcNodeAttributeCommand(int nodeId)
			: this(new OpcNodeId(nodeId))
		{
		}

		protected OpcNodeAttributeCommand(OpcNodeId nodeId, OpcAttribute attribute)
			: base(nodeId)
		{
			// The base constructor has already rejected a null node id by this point. The
			// attribute itself is stored without any check.
			m_attribute = attribute;
		}

		protected OpcNodeAttributeCommand(string nodeId, OpcAttribute attribute)
			: this(new OpcNodeId(nodeId), attribute)
		{
		}

		protected OpcNodeAttributeCommand(int nodeId, OpcAttribute attribute)
			: this(new OpcNodeId(nodeId), attribute)
		{
		}

		protected OpcNodeAttributeCommand(string nodeId, int namespaceIndex)
			: this(new OpcNodeId(nodeId, namespaceIndex))
		{
		}

		protected OpcNodeAttributeCommand(int nodeId, int namespaceIndex)
			: this(new OpcNodeId(nodeId, namespaceIndex))
		{
		}

		protected OpcNodeAttributeCommand(string nodeId, int namespaceIndex, OpcAttribute attribute)
			: this(new OpcNodeId(nodeId, namespaceIndex), attribute)
		{
		}

		protected OpcNodeAttributeCommand(int nodeId, int namespaceIndex, OpcAttribute attribute)
			: this(new OpcNodeId(nodeId, namespaceIndex), attribute)
		{
		}

		/// <summary>
		/// Gets the attribute to operate on.
		/// </summary>
		public OpcAttribute Attribute
		{
			get { return m_attribute; }
		}
	}
}
