/*
 * Pairs a node and attribute with the value to write and produces the Opc.Ua.WriteValue for a
 * write request. Every overload leads to the constructor taking an OpcNodeId, an attribute and an
 * object. That constructor rejects a null value and wraps any plain object in an OpcValue.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
	/// <summary>
	/// Represents a target node, attribute and value pair to perform a write operation against.
	/// </summary>
	[DebuggerDisplay("Write.Node: {NodeId}:{Attribute}")]
	public class OpcWriteNode : OpcNodeAttributeCommand
	{
		OpcValue m_value;

		/// <summary>
		/// Without an attribute, the write targets OpcAttribute.Value.
		/// </summary>
		public OpcWriteNode(OpcNodeId nodeId, object value) : this(nodeId, OpcAttribute.Value, value)
		{
		}

		public OpcWriteNode(string nodeId, object value) : this(new OpcNodeId(nodeId), value)
		{
		}

		public OpcWriteNode(int nodeId, object value) : this(new OpcNodeId(nodeId), value)
		{
		}

		public OpcWriteNode(string nodeId, int namespaceIndex, object value) : this(new OpcNodeId(nodeId, namespaceIndex), value)
		{
		}

		public OpcWriteNode(int nodeId, int namespaceIndex, object value) : this(new OpcNodeId(nodeId, namespaceIndex), value)
		{
		}

		public OpcWriteNode(OpcNodeId nodeId, OpcAttribute attribute, object value) : base(nodeId, attribute)
		{
			OpcValidate.Begin()
				.Argument(value, nameof(value)).IsNotNull()
				.OkayIfTrue(false);

			// An OpcValue passed in is used as it is and keeps whatever source label it already
			// carries.
			m_value = value as OpcValue;
			if (m_value == null)
			{
				m_value = new OpcValue(value);
				// Only a freshly wrapped value written to the Value attribute is stamped with the
				// current UTC time as its source timestamp. For any other attribute the label
				// stays unset.
				if (attribute == OpcAttribute.Value)
					m_value.SourceLabel.Update(DateTime.UtcNow);
			}
		}

		public OpcWriteNode(string nodeId, OpcAttribute attribute, object value) : this(new OpcNodeId(nodeId), attribute, value)
		{
		}

		public OpcWriteNode(int nodeId, OpcAttribute attribute, object value) : this(new OpcNodeId(nodeId), attribute, value)
		{
		}

		public OpcWriteNode(string nodeId, int namespaceIndex, OpcAttribute attribute, object value) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, value)
		{
		}

		public OpcWriteNode(int nodeId, int namespaceIndex, OpcAttribute attribute, object value) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, value)
		{
		}

		/// <summary>
		/// Gets the value to write.
		/// </summary>
		public OpcValue Value
		{
			get { return m_value; }
		}

		/// <summary>
		/// Converts the node id and attribute the same way as OpcReadNode.ToReadValueId. It passes
		/// the inner handle of m_value as the data to write.
		/// </summary>
		internal Opc.Ua.WriteValue ToWriteValue()
		{
			return new Opc.Ua.WriteValue()
			{
                NodeId = (Opc.Ua.NodeId)this.NodeId,
				AttributeId = (uint)this.Attribute,
				Value = m_value.m_handle
			};
		}
	}
}
