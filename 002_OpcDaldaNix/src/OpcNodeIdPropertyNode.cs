using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents a OPC UA address space property with a <see cref="OpcNodeId" />
	/// value.
	/// </summary>
	/// <seealso cref="OpcPropertyNode" />
	public class OpcNodeIdPropertyNode : OpcPropertyNode, IStateBacked<PropertyState<NodeId>>, IOpcContainer<PropertyState<NodeId>>
	{
		#region Fields

		OpcReadNodeIdPropertyValueCallback _readNodeIdValueCallback;
		OpcNodeId _nodeIdValue;
		OpcWriteNodeIdPropertyValueCallback _writeNodeIdValueCallback;

		#endregion

		#region Constructors

		static OpcNodeIdPropertyNode()
		{
			// Registers builders so generic PropertyState of NodeId and the nested state type can
			// be made without a parent; both produce the nested state type, whose read and write
			// hooks unwrap values.
			OpcNode.RegisterFactory<PropertyState<NodeId>>((context) => new NodeIdPropertyState((NodeState)null));
			OpcNode.RegisterFactory<NodeIdPropertyState>((context) => new NodeIdPropertyState((NodeState)null));
		}

		/// <name node="OpcNodeIdPropertyNode.Constructor_OpcName">
		/// <summary>
		/// Initializes a new named instance of the <see cref="OpcNodeIdPropertyNode" />
		/// class.
		/// </summary>
		/// <remarks>
		/// This name will be used as a browse name of this node instance.
		/// </remarks>
		/// <param name="name">
		/// The node qualified browse name (unencoded).
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="name" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeIdPropertyNode(OpcName name) : this(name, null)
		{
		}

		/// <name node="OpcNodeIdPropertyNode.Constructor_OpcName_OpcNodeId">
		/// <summary>
		/// Initializes a new named and identified instance of the
		/// <see cref="OpcNodeIdPropertyNode" /> class.
		/// </summary>
		/// <remarks>
		/// The qualified browse name (unencoded) found in the node will be used
		/// when calling <see cref="OpcNodeIdPropertyNode.ToString()" />.
		/// </remarks>
		/// <param name="name">
		/// The node qualified browse name (unencoded).
		/// </param>
		/// <param name="id">
		/// The node identifier (<c>null</c> for auto-generation).
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="name" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeIdPropertyNode(OpcName name, OpcNodeId id) : this(name, id, OpcNodeId.Null)
		{
		}

		/// <name node="OpcNodeIdPropertyNode.Constructor_OpcName_OpcNodeId_OpcNodeId">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeIdPropertyNode" />
		/// class with the specific name, identifier and initial value.
		/// </summary>
		/// <param name="name">
		/// The node qualified browse name (unencoded).
		/// </param>
		/// <param name="id">
		/// The node identifier (<c>null</c> for auto-generation).
		/// </param>
		/// <param name="value">
		/// The node data value initial to write.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="name" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeIdPropertyNode(OpcName name, OpcNodeId id, OpcNodeId value) : this(null, name, id, value)
		{
		}

		/// <name node="OpcNodeIdPropertyNode.Constructor_IOpcNode_OpcName">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeIdPropertyNode" />
		/// class with the specified parent node and name.
		/// </summary>
		/// <remarks>
		/// This name will be used as a browse name of this node instance.
		/// </remarks>
		/// <param name="parent">
		/// The node to which this instance belongs.
		/// </param>
		/// <param name="name">
		/// The node qualified browse name (unencoded).
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="name" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeIdPropertyNode(IOpcNode parent, OpcName name) : this(parent, name, null)
		{
		}

		/// <name node="OpcNodeIdPropertyNode.Constructor_IOpcNode_OpcName_OpcNodeId">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeIdPropertyNode" />
		/// class with the specified parent node, name and identifier.
		/// </summary>
		/// <remarks>
		/// The qualified browse name (unencoded) found in the node will be used
		/// when calling <see cref="OpcNodeIdPropertyNode.ToString()" />.
		/// </remarks>
		/// <param name="parent">
		/// The node to which this instance belongs.
		/// </param>
		/// <param name="name">
		/// The node qualified browse name (unencoded).
		/// </param>
		/// <param name="id">
		/// The node identifier (<c>null</c> for auto-generation).
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="name" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeIdPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, OpcNodeId.Null)
		{
		}

		/// <name node="OpcNodeIdPropertyNode.Constructor_IOpcNode_OpcName_OpcNodeId_OpcNodeId">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeIdPropertyNode" />
		/// class with the specified parent node, name, identifier and initial
		/// value.
		/// </summary>
		/// <param name="parent">
		/// The node to which this instance belongs.
		/// </param>
		/// <param name="id">
		/// The node identifier (<c>null</c> for auto-generation).
		/// </param>
		/// <param name="name">
		/// The node qualified browse name (unencoded).
		/// </param>
		/// <param name="value">
		/// The node data value initial to write.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="name" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeIdPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcNodeId value) : this(new NodeIdPropertyState(parent), parent, name, id)
		{
			// A node identifier property always holds one scalar value, never an array.
			this.ValueRank = ValueRanks.Scalar;

			// Initialize node-type-specific fields.
			if (value == null)
			{
				// A null initial value is turned into OpcNodeId.Null, so the cached value is never
				// null after construction.
				_nodeIdValue = OpcNodeId.Null;
			}
			else
			{
				_nodeIdValue = value;
			}

			this.DataTypeId = OpcDataTypes.NodeId;
			// Goes through the Value setter, so the stack state receives the unwrapped NodeId as
			// well as the cached wrapper.
			this.Value = _nodeIdValue;
		}

		/// <summary>
		/// Builds a node around an existing stack state, taking its name and id from that state; a
		/// null state passes null name and id on.
		/// </summary>
		internal OpcNodeIdPropertyNode(PropertyState<NodeId> array)
			: this(array, array != null ? BrowseNameConverter.ToOpcName(array.BrowseName) : null)
		{
		}

		internal OpcNodeIdPropertyNode(PropertyState<NodeId> array, OpcName name)
			: this(array, name, array != null ? NodeIdConverter.ToOpcNodeId(array.NodeId) : null)
		{
		}

		/// <summary>
		/// The parent is looked up from the state itself, since the caller gave none.
		/// </summary>
		internal OpcNodeIdPropertyNode(PropertyState<NodeId> array, OpcName name, OpcNodeId id)
			: this(array, NodeStateBinder.GetParentNode(array), name, id)
		{
		}

		internal OpcNodeIdPropertyNode(PropertyState<NodeId> array, IOpcNode parent, OpcName name)
			: this(array, parent, name, array != null ? NodeIdConverter.ToOpcNodeId(array.NodeId) : null)
		{
		}

		internal OpcNodeIdPropertyNode(PropertyState<NodeId> array, IOpcNode parent, OpcName name, OpcNodeId id)
			:
			base(array, parent, name, id)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reads the underlying state on every access, so no stale reference is kept.
		/// </summary>
		PropertyState<NodeId> IOpcContainer<PropertyState<NodeId>>.Content => this.GetState<PropertyState<NodeId>>();

		/// <name node="OpcNodeIdPropertyNode.Property_ReadNodeIdPropertyValueCallback">
		/// <summary>
		/// Gets or sets the <see cref="OpcReadNodeIdPropertyValueCallback" />
		/// callback.
		/// </summary>
		public OpcReadNodeIdPropertyValueCallback ReadNodeIdPropertyValueCallback
		{
			get => _readNodeIdValueCallback;
			set => _readNodeIdValueCallback = value;
		}

		/// <name node="OpcNodeIdPropertyNode.Property_Value">
		/// <summary>
		/// Gets or sets the <see cref="OpcNodeId" /> property node value.
		/// </summary>
		public OpcNodeId Value
		{
			get
			{
				var array = this.GetState<PropertyState<NodeId>>();

				// Compares the stack's NodeId with the content of the cached wrapper by reference;
				// only when the stack value was changed elsewhere is the cache rebuilt from it.
				if (ContainerUnwrapper.ContentOrDefault(_nodeIdValue) != array.Value)
				{
					// Rebuilds the cached wrapper from the stack's current value.
					_nodeIdValue = (OpcNodeId)array.Value;
				}

				return _nodeIdValue;
			}
			set
			{
				var array = this.GetState<PropertyState<NodeId>>();

				_nodeIdValue = value;
				// The cache and the stack state are set together; a null or non-container value
				// stores null in the stack state.
				array.Value = ContainerLookup.Get<IOpcContainer<NodeId>>(value)?.Content;
			}
		}

		/// <name node="OpcNodeIdPropertyNode.Property_WriteNodeIdPropertyValueCallback">
		/// <summary>
		/// Gets or sets the <see cref="OpcWriteNodeIdPropertyValueCallback" />
		/// callback.
		/// </summary>
		public OpcWriteNodeIdPropertyValueCallback WriteNodeIdPropertyValueCallback
		{
			get => _writeNodeIdValueCallback;
			set => _writeNodeIdValueCallback = value;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Determines whether the node state of this node is a
		/// <see cref="NodeIdPropertyState" /> instance.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the node state is a <see cref="NodeIdPropertyState" />;
		/// otherwise, <c>false</c>.
		/// </returns>
		internal override bool IsChildAttachable() => (ContainerUnwrapper.ContentOrDefault(this) is NodeIdPropertyState);

		/// <name node="OpcNodeIdPropertyNode.ReadValue_OpcReadContext">
		/// <summary>
		/// Reads the <see cref="OpcNodeId" /> value.
		/// </summary>
		/// <param name="context">
		/// Provides configuration settings for handling read requests.
		/// </param>
		/// <returns>
		/// The read <see cref="OpcNodeId" /> value.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeId ReadNodeIdValue(OpcReadVariableValueContext context)
		{
			return (OpcNodeId)this.ReadValue(context);
		}

		/// <name node="OpcNodeIdPropertyNode.WriteValue_OpcWriteContext_OpcNodeId">
		/// <summary>
		/// Writes the specified OPC UA <see cref="OpcNodeId" /> value.
		/// </summary>
		/// <param name="context">
		/// Provides configuration settings for handling write requests.
		/// </param>
		/// <param name="value">
		/// The <see cref="OpcNodeId" /> to write.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public void WriteNodeIdValue(OpcWriteVariableValueContext context, OpcNodeId value)
		{
			this.WriteValue(context, value);
		}

		/// <name node="OpcNodeIdPropertyNode.ReadValueCore_OpcReadContext_OpcNumericRange">
		/// <summary>
		/// Returns the data value to use for read requests.
		/// </summary>
		/// <param name="context">
		/// Provides configuration settings for handling read requests.
		/// </param>
		/// <param name="value">
		/// The current data value to use for read requests.
		/// </param>
		/// <returns>
		/// The data value to use for read requests.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c>.
		/// </exception>
		/// </name>
		protected virtual OpcPropertyValue<OpcNodeId> ReadNodeIdPropertyValueCore(OpcReadPropertyValueContext<OpcNodeIdPropertyNode> context, OpcPropertyValue<OpcNodeId> value)
		{
			// Handle and replace the data value with the implementation
			// provided value.
			if (_readNodeIdValueCallback != null)
			{
				// The callback's result fully replaces the value; a callback returning null makes
				// the caller fail when it reads the result.
				value = (_readNodeIdValueCallback.Invoke(context, value));
			}

			return value;
		}

		/// <name node="OpcNodeIdPropertyNode.ReadValueCore_OpcReadValueContext(Sealed)">
		/// <summary>
		/// Returns the value to use for read requests.
		/// </summary>
		/// <remarks>
		/// This method is a finalized method of the <see cref="OpcPropertyNode" />
		/// class and can no longer be overridden.
		/// </remarks>
		/// <param name="context">
		/// Provides configuration settings for handling read requests.
		/// </param>
		/// <param name="value">
		/// The current data value to use for read requests.
		/// </param>
		/// <returns>
		/// The data value to use for read requests.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c>.
		/// </exception>
		/// </name>
		protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(OpcReadPropertyValueContext context, OpcPropertyValue<object> value)
		{
			// The base class runs first, so the typed hook sees the value after the generic
			// processing.
			value = base.ReadPropertyValueCore(context, value);

			var valueContext = new OpcReadPropertyValueContext<OpcNodeIdPropertyNode>(context.Owner, ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), this, context.Range);

			// A value that is not an OpcNodeId becomes null here, and a missing timestamp becomes
			// DateTime's default.
			var inputValue = new OpcPropertyValue<OpcNodeId>(value.Value as OpcNodeId, value.Timestamp.GetValueOrDefault(), value.Status);
			var outputValue = this.ReadNodeIdPropertyValueCore(valueContext, inputValue);

			// Reference comparison: when no hook replaced the value, the original object goes back
			// unchanged and keeps its nullable timestamp.
			if (inputValue != outputValue)
			{
				value = new OpcPropertyValue<object>(outputValue.Value, outputValue.Timestamp.GetValueOrDefault(), outputValue.Status);
			}

			return value;
		}

		/// <name node="OpcNodeIdPropertyNode.WriteValueCore_OpcWriteContext_OpcNumericRange">
		/// <summary>
		/// Writes the modified data value to store.
		/// </summary>
		/// <remarks>
		/// This method manipulates the data value that will be write and returns
		/// the newly modified data value.
		/// </remarks>
		/// <param name="context">
		/// Provides configuration settings for handling write requests.
		/// </param>
		/// <param name="value">
		/// The data value to write.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c>.
		/// </exception>
		/// </name>
		protected virtual OpcPropertyValue<OpcNodeId> WriteNodeIdPropertyValueCore(OpcWritePropertyValueContext<OpcNodeIdPropertyNode> context, OpcPropertyValue<OpcNodeId> value)
		{
			// Handle and replace the data value with the implementation
			// provided value.
			if (_writeNodeIdValueCallback != null)
			{
				// The write callback may replace the value to store, and its result is stored as
				// it is.
				value = (_writeNodeIdValueCallback.Invoke(context, value));
			}

			return value;
		}

		/// <name node="OpcNodeIdPropertyNode.WriteValueCore_OpcWriteValueContext(Sealed)">
		/// <summary>
		/// Returns the value to use for write requests.
		/// </summary>
		/// <remarks>
		/// This method is a finalized method of the <see cref="OpcPropertyNode" />
		/// class and can no longer be overridden.
		/// </remarks>
		/// <param name="context">
		/// Provides configuration settings for handling write requests.
		/// </param>
		/// <param name="value">
		/// The current data value to use for write requests.
		/// </param>
		/// <returns>
		/// The data value to use for write requests.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c>.
		/// </exception>
		/// </name>
		protected sealed override OpcPropertyValue<object> WritePropertyValueCore(OpcWritePropertyValueContext context, OpcPropertyValue<object> value)
		{
			value = base.WritePropertyValueCore(context, value);

			var valueContext = new OpcWritePropertyValueContext<OpcNodeIdPropertyNode>(context.Owner, ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), this, context.Range);

			// Same conversion as for reads: a non-OpcNodeId value is passed to the hook as null.
			var inputValue = new OpcPropertyValue<OpcNodeId>(value.Value as OpcNodeId, value.Timestamp.GetValueOrDefault(), value.Status);
			var outputValue = this.WriteNodeIdPropertyValueCore(valueContext, inputValue);

			// A new generic value is built only when the hook returned another object.
			if (inputValue != outputValue)
			{
				value = new OpcPropertyValue<object>(outputValue.Value, outputValue.Timestamp.GetValueOrDefault(), outputValue.Status);
			}

			return value;
		}

		#endregion

		#region Types

		/// <summary>
		/// Represets the node state of a <see cref="PropertyState{NodeId}" />
		/// object.
		/// </summary>
		/// <seealso cref="PropertyState{NodeId}" />
		internal sealed class NodeIdPropertyState : PropertyState<NodeId>
		{
			#region Constructors

			/// <summary>
			/// Initializes a new instance of the
			/// <see cref="NodeIdPropertyState" /> class with the specified
			/// parent node.
			/// </summary>
			/// <param name="parent">
			/// The node to which this instance belongs.
			/// </param>
			public NodeIdPropertyState(IOpcNode parent) : base(NodeStateBinder.ToNodeState(parent))
			{
			}

			/// <summary>
			/// Initializes a new instance of the
			/// <see cref="NodeIdPropertyState" /> class with the specified
			/// parent node state.
			/// </summary>
			/// <param name="parent">
			/// The node state to which this instance belongs.
			/// </param>
			public NodeIdPropertyState(NodeState parent) : base(parent)
			{
			}
			#endregion

			#region Methods

			/// <summary>
			/// Reads the data value to use for read requests.
			/// </summary>
			/// <param name="context">
			/// Provides information about the source of the request and the mechanisms
			/// which allow the application to impersonate the current user when accessing
			/// underlying resources.
			/// </param>
			/// <param name="range">
			/// Specifies the range of elements to read if the data value is an array.
			/// </param>
			/// <param name="qualifiedName">
			/// Specifies the node qualified name to read.
			/// </param>
			/// <param name="value">
			/// The data value to use for read requests.
			/// </param>
			/// <param name="timestamp">
			/// The timestamp to use for the data value when sending the response.
			/// </param>
			protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange range, QualifiedName qualifiedName, ref object value, ref System.DateTime timestamp)
			{
				// The base read runs first; the value it yields is then unwrapped from library
				// containers into stack types.
				var result = base.ReadValueAttribute(context, range, qualifiedName, ref value, ref timestamp);

				if (value != null)
				{
					Type valueType = value.GetType();
					Type interfaceType = valueType;

					// For arrays the element type is checked, so an array of wrappers becomes an
					// array of their contents.
					if (valueType.IsArray)
					{
						interfaceType = valueType.GetElementType();
					}

					// Looks up a generic container interface by name; its type argument becomes
					// the element type of the unwrapped result.
					Type intf = interfaceType.GetInterface(StringTable.Lookup(414791958));

					if (intf != null)
					{
						interfaceType = intf.GetGenericArguments()[0];

						if (valueType.IsArray)
						{
							// The new array has the same length, and entries that are no container
							// stay null at their index.
							Array inputArray = (Array)value, outputArray =
								(Array)Activator.CreateInstance(interfaceType.MakeArrayType(),
								inputArray.Length);

							for (int i = 0; i < inputArray.Length; i++)
							{
								IOpcContainer element = inputArray.GetValue(i) as IOpcContainer;

								if (element != null)
								{
									outputArray.SetValue(element.Content, i);
								}
							}

							value = outputArray;
						}
						else
						{
							// A scalar that is no container becomes null rather than staying
							// wrapped.
							value = ((value as IOpcContainer)?.Content);
						}
					}
				}

				return result;
			}

			/// <summary>
			/// Writes the modified data value to store.
			/// </summary>
			/// <param name="context">
			/// Provides information about the source of the request and the mechanisms
			/// which allow the application to impersonate the current user when
			/// accessing underlying resources.
			/// </param>
			/// <param name="range">
			/// Specifies the range of elements to read if the data value is an array.
			/// </param>
			/// <param name="value">
			/// The data value to write.
			/// </param>
			/// <param name="statusCode">
			/// The quality flags associated with the data value.
			/// </param>
			/// <param name="timestamp">
			/// Specifies the timestamp to write in the data value.
			/// </param>
			protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange range, object value, StatusCode statusCode, System.DateTime timestamp)
			{
				// Only when the data type is DataValue are incoming values wrapped into OpcValue
				// before they are stored.
				if (this.DataType == DataTypeIds.DataValue)
				{
					if (value is DataValue[] dataValues)
					{
						OpcValue[] dataValueProxies = new OpcValue[dataValues.Length];

						for (int i = 0; i < dataValues.Length; i++)
						{
							DataValue dataValue = dataValues[i];

							if (dataValue != null)
							{
								// Null entries stay null at the same index of the proxy array.
								dataValueProxies[i] = new OpcValue(dataValue);
							}
						}

						value = dataValueProxies;
					}
					else if (value is DataValue dataValue)
					{
						value = new OpcValue(dataValue);
					}
					else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
					{
						// Any other value is wrapped too, so a DataValue-typed property stores
						// only null or OpcValue objects.
						value = new OpcValue(value);
					}
				}

				return base.WriteValueAttribute(context, range, value, statusCode, timestamp);
			}

			#endregion
		}

		#endregion
	}
}
