using System;

namespace Opc.DaldaNix.Client
{
	/// <summary>
	/// Represents the base class for all commands performing operations on a node.
	/// </summary>
	public abstract class OpcNodeCommand
	{
		OpcNodeId m_nodeId;

		protected OpcNodeCommand(OpcNodeId nodeId)
		{
			// A null node id object always throws; a node id whose IsNull is true is a separate
			// case handled below.
			OpcValidate.Begin()
				.Argument(nodeId, nameof(nodeId)).IsNotNull()
				.OkayIfTrue(false);

			m_nodeId = nodeId;
			// Subclasses overriding SupportsNullNodeId to false reject null node ids with
			// ArgumentException at construction.
			if (!SupportsNullNodeId)
			{
				if(m_nodeId.IsNull)
					throw new ArgumentException();
			}
		}

		protected OpcNodeCommand(string nodeId)
			: this(new OpcNodeId(nodeId))
		{
		}

		protected OpcNodeCommand(int nodeId)
			: this(new OpcNodeId(nodeId))
		{
		}

		protected OpcNodeCommand(string nodeId, int namespaceIndex)
			: this(new OpcNodeId(nodeId, namespaceIndex))
		{
		}

		protected OpcNodeCommand(int nodeId, int namespaceIndex) 
			: this(new OpcNodeId(nodeId, namespaceIndex))
		{
		}

		/// <summary>
		/// Gets the identifier of the node to operate on.
		/// </summary>
		public OpcNodeId NodeId
		{
			get { return m_nodeId; }
		}

		/// <summary>
		/// Gets a value indicating whether the server or the session supports operating on the a NULL node id.
		/// </summary>
		protected virtual bool SupportsNullNodeId => true;
	}
}
