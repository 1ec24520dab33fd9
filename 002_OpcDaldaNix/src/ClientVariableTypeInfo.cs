using System;
using System.Diagnostics;

using Opc.DaldaNix;
using Opc.DaldaNix.Client;

/// <summary>
/// Provides an <see cref="OpcVariableTypeInfo"/> from an OPC UA server.
/// </summary>
internal sealed class ClientVariableTypeInfo : OpcVariableTypeInfo
{
	/// <summary>
	/// Gets the OPC UA node information used to read information from the server.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly OpcVariableTypeNodeInfo nodeInfo;

	/// <summary>
	/// Gets the OPC UA share node, provides common functionallity.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly NodeTypeInfoProvider provider;

	/// <summary>
	/// Instantiates a new instance of the <see cref="ClientVariableTypeInfo" /> class
	/// using the specified OPC UA node.
	/// </summary>
	/// <param name="nodeInfo">The OPC UA node information to use.</param>
	/// <param name="typeSystem">The OPC UA session information to use.</param>
	public ClientVariableTypeInfo(OpcVariableTypeNodeInfo nodeInfo, ClientNodeTypeSystem typeSystem)
		: base(typeSystem, nodeInfo.NodeId, nodeInfo.Name)
	{
		// Keeps the node info so attribute-backed members read from it directly instead of through
		// the provider.
		this.nodeInfo = nodeInfo;
		this.provider = new NodeTypeInfoProvider(nodeInfo, typeSystem);
	}

	/// <summary>
	/// Instantiates a new instance of the <see cref="ClientVariableTypeInfo" /> class
	/// using the specified OPC UA node and types.
	/// </summary>
	/// <param name="nodeInfo">The OPC UA node to use.</param>
	/// <param name="baseType">The OPC UA base type node to use.</param>
	/// <param name="typeSystem">The OPC UA session to use.</param>
	public ClientVariableTypeInfo(OpcVariableTypeNodeInfo nodeInfo, OpcNodeTypeInfo baseType, ClientNodeTypeSystem typeSystem)
		: this(nodeInfo, typeSystem)
	{
		// Runs after the chained constructor, so the provider built there is replaced by one that
		// also knows the base type; the node info is assigned again, which allows a readonly field
		// in a constructor.
		this.nodeInfo = nodeInfo;
		// Members such as BaseType, IsAbstract and the access rights are answered from this
		// provider, so it has to carry the base type given here.
		this.provider = new NodeTypeInfoProvider(nodeInfo, baseType, typeSystem);
	}

	/// <summary>
	/// Gets the data dimensions of the node.
	/// </summary>
	/// <value>
	/// An <see cref="Array"/> of <see cref="uint"/> values; otherwise,
	/// <see langword="null"/> not avaliable.
	/// </value>
	public override uint[] ArrayDimensions
		=> this.nodeInfo.Attribute(OpcAttribute.ArrayDimensions)?.Value?.As<uint[]>(null);

	/// <summary>
	/// Gets the parent data type for the type definition.
	/// </summary>
	/// <value>
	/// The <see cref="OpcNodeTypeInfo"/> that indicates the parent data type of the
	/// type definition; otherwise, <see langword="null"/> if not available.
	/// </value>
	public override OpcNodeTypeInfo BaseType
		=> this.provider.BaseType;

	/// <summary>
	/// Gets the OPC UA  data type identifier of the node.
	/// </summary>
	/// <value>
	/// A <see cref="OpcNodeId"/> object that identifies the data type of
	/// the node.
	/// </value>
	public override OpcNodeId DataTypeId
		=> this.nodeInfo.Attribute(OpcAttribute.DataType)?.Value?.As<OpcNodeId>(null) ?? OpcNodeId.Null;

	/// <summary>
	/// Gets a value that indicates whether this instance node defines an
	/// abstract data type which cannot be instantiated.
	/// </summary>
	/// <value>
	/// <see langword="true"/> if this instance is abstract; otherwise,
	/// <see langword="false"/>.
	/// </value>
	public override bool IsAbstract
		=> this.provider.IsAbstract;

	/// <summary>
	/// Gets the user's write permission for the OPC UA node of this instance variable.
	/// </summary>
	/// <value>
	/// A <see cref="OpcAttributeWriteAccess"/> value that identifies the user's
	/// write permission for the OPC UA node which this instance variable type definition
	/// references.
	/// </value>
	public override OpcAttributeWriteAccess UserWriteAccess
		=> this.provider.UserWriteAccess;

	/// <summary>
	/// Gets the value that indicates dimensions of the variable.
	/// </summary>
	/// <value>
	/// A <see cref="int"/> value that indicates the dimensions of the
	/// variable or a constant from <see cref="OpcValueRank"/>.
	/// </value>
	public override int ValueRank
	{
		// Reads the attribute on every access; nothing is cached.
		get
		{
			// Yields null when the attribute or its value is missing; 0 is only the fallback for
			// the conversion itself, so a present but unconvertible value gives 0, not -2.
			var attribute = this.nodeInfo.Attribute(OpcAttribute.ValueRank)?.Value?.As<int>(0);
			// A missing ValueRank attribute is reported as -2 rather than 0, keeping "not
			// available" apart from a real rank of 0.
			if (attribute is null)
				return -2;

			// The null case was handled above, so the nullable int can be unwrapped here.
			return (int)attribute!;
		}
	}

	/// <summary>
	/// Gets the write access of the variable.
	/// </summary>
	/// <value>
	/// A <see cref="OpcAttributeWriteAccess"/> value that indicates the write access
	/// of the variable.
	/// </value>
	public override OpcAttributeWriteAccess WriteAccess
		=> this.provider.WriteAccess;

	/// <summary>
	/// Gets the value of the specified attribute.
	/// </summary>
	/// <param name="attribute">An <see cref="OpcAttribute"/> value that identifies the shared node
	/// attribute for which to get the value.</param>
	public override object AttributeValue(OpcAttribute attribute)
	{
		// The Value attribute is read live from the server through the client on each call; all
		// other attributes come from the base type info.
		if (attribute == OpcAttribute.Value)
			return this.nodeInfo.Context.Client.ReadNode(this.nodeInfo.NodeId, OpcAttribute.Value).Value;

		// Every attribute except Value goes to the base implementation.
		return base.AttributeValue(attribute);
	}

	/// <summary>
	/// Gets the published information of the child OPC UA nodes of this type definition.
	/// </summary>
	/// <returns>
	/// The <see cref="IOpcNodeInfo"/> objects that represent the child nodes.
	/// </returns>
	public override System.Collections.Generic.IEnumerable<IOpcNodeInfo> Children()
		=> this.provider.a(this);

	/// <summary>
	/// Gets the description of this instance of the OPC UA node.
	/// </summary>
	/// <returns>
	/// The <see cref="OpcText"/> objects that represent the descriptions.
	/// </returns>
	public override System.Collections.Generic.IEnumerable<OpcText> Descriptions()
		=> this.provider.Descriptions();

	/// <summary>
	/// Gets the localized display name of this node use to represent the node
	/// in GUIs.
	/// </summary>
	/// <returns>
	/// The <see cref="OpcText"/> objects that represent the localized display name.
	/// </returns>
	public override System.Collections.Generic.IEnumerable<OpcText> DisplayNames()
		=> this.provider.DisplayNames();
}
