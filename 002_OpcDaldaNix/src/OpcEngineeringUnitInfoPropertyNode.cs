/*
 * Exposes an OPC UA property whose value is engineering-unit information, keeping a wrapper object
 * in step with the underlying PropertyState<EUInformation>. Public constructors build a nested
 * EngineeringUnitInfoState, while internal ones adopt an existing state and take its browse name,
 * node id and parent from it. Reads and writes first pass through the base property pipeline, then
 * through a typed hook that can hand the value to a user callback and substitute its result. The
 * nested state unwraps container objects when the value attribute is read and wraps DataValue
 * input into OpcValue when written.
 */
using System;
using M = Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcEngineeringUnitInfoPropertyNode : OpcPropertyNode, IStateBacked<M.PropertyState<M.EUInformation>>, IOpcContainer<M.PropertyState<M.EUInformation>>, IOpcContainer
    {
		private OpcReadEngineeringUnitInfoPropertyValueCallback readEngineeringUnitInfoPropertyValueCallbackField;
		/// <summary>
		/// Cached wrapper; the Value getter resyncs it whenever the state's stored content no
		/// longer matches it.
		/// </summary>
		private OpcEngineeringUnitInfo value;
		private OpcWriteEngineeringUnitInfoPropertyValueCallback writeEngineeringUnitInfoPropertyValueCallbackField;

		/// <summary>
		/// Both the generic PropertyState&lt;EUInformation&gt; type and the nested state type map
		/// to a fresh EngineeringUnitInfoState with no parent, so states made through either
		/// factory key pass the IsChildAttachable test.
		/// </summary>
		static OpcEngineeringUnitInfoPropertyNode()
		{
			OpcNode.RegisterFactory<M.PropertyState<M.EUInformation>>(context => new OpcEngineeringUnitInfoPropertyNode.EngineeringUnitInfoState(null));
			OpcNode.RegisterFactory<EngineeringUnitInfoState>(context => new OpcEngineeringUnitInfoPropertyNode.EngineeringUnitInfoState(null));
		}

		public OpcEngineeringUnitInfoPropertyNode(OpcName name) : this(name, (OpcNodeId)null)
		{
		}

		public OpcEngineeringUnitInfoPropertyNode(OpcName name, OpcEngineeringUnitInfo value) : this(name, null, value)
		{
		}

		public OpcEngineeringUnitInfoPropertyNode(OpcName name, OpcNodeId id) : this(name, id, null)
		{
		}

		public OpcEngineeringUnitInfoPropertyNode(OpcName name, OpcNodeId id, OpcEngineeringUnitInfo value) : this(null, name, id, value)
		{
		}

		public OpcEngineeringUnitInfoPropertyNode(IOpcNode parent, OpcName name) : this(parent, name, (OpcEngineeringUnitInfo)null)
		{
		}

		public OpcEngineeringUnitInfoPropertyNode(IOpcNode parent, OpcName name, OpcEngineeringUnitInfo value) : this(parent, name, null, value)
		{
		}

		public OpcEngineeringUnitInfoPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, null)
		{
		}

		/// <summary>
		/// The other public constructors end here, so each public path creates its own state bound
		/// to the given parent. A value rank of -1 marks the property as scalar in OPC UA. A null
		/// value is replaced by an empty OpcEngineeringUnitInfo. Assigning Value last pushes the
		/// wrapper's content into the state.
		/// </summary>
		public OpcEngineeringUnitInfoPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcEngineeringUnitInfo value) : this(new OpcEngineeringUnitInfoPropertyNode.EngineeringUnitInfoState(parent), parent, name, id)
		{
			this.ValueRank = -1;
			if (value == null)
			{
				value = new OpcEngineeringUnitInfo();
			}
			this.value = value;
			this.DataTypeId = OpcDataTypes.EngineeringUnitInfo;
			this.Value = this.value;
		}

		/// <summary>
		/// A null content yields a null name and id here instead of failing on BrowseName or
		/// NodeId.
		/// </summary>
		internal OpcEngineeringUnitInfoPropertyNode(M.PropertyState<M.EUInformation> content) : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
		{
		}

		internal OpcEngineeringUnitInfoPropertyNode(M.PropertyState<M.EUInformation> content, OpcName name) : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
		{
		}

		/// <summary>
		/// The parent is resolved from the state itself rather than supplied by the caller.
		/// </summary>
		internal OpcEngineeringUnitInfoPropertyNode(M.PropertyState<M.EUInformation> content, OpcName name, OpcNodeId id) : this(content, NodeStateBinder.GetParentNode(content), name, id)
		{
		}

		internal OpcEngineeringUnitInfoPropertyNode(M.PropertyState<M.EUInformation> content, IOpcNode parent, OpcName name) : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
		{
		}

		internal OpcEngineeringUnitInfoPropertyNode(M.PropertyState<M.EUInformation> content, IOpcNode parent, OpcName name, OpcNodeId id) : base(content, parent, name, id)
		{
		}

		M.PropertyState<M.EUInformation> IOpcContainer<M.PropertyState<M.EUInformation>>.Content
		{
			get
			{
				return base.GetState<M.PropertyState<M.EUInformation>>();
			}
		}

		public OpcReadEngineeringUnitInfoPropertyValueCallback ReadEngineeringUnitInfoPropertyValueCallback
		{
			get
			{
				return this.readEngineeringUnitInfoPropertyValueCallbackField;
			}
			set
			{
				this.readEngineeringUnitInfoPropertyValueCallbackField = value;
			}
		}

		public OpcEngineeringUnitInfo Value
		{
			get
			{
				M.PropertyState<M.EUInformation> content = base.GetState<M.PropertyState<M.EUInformation>>();
				// Compares the cached wrapper's content with what the state holds, so a change
				// made directly on the state is picked up on the next get.
				if (ContainerUnwrapper.ContentOrDefault<M.EUInformation>(this.value) != content.Value)
				{
					// Rebuilds the cache from the state's current EUInformation through a cast.
					this.value = (OpcEngineeringUnitInfo)content.Value;
				}
				return this.value;
			}
			set
			{
				M.PropertyState<M.EUInformation> content = base.GetState<M.PropertyState<M.EUInformation>>();
				// Keeps the wrapper and writes only its unwrapped content to the state, so the two
				// stay matched for the getter's comparison.
				this.value = value;
				content.Value = ContainerUnwrapper.ContentOrDefault<M.EUInformation>(value);
			}
		}

		public OpcWriteEngineeringUnitInfoPropertyValueCallback WriteEngineeringUnitInfoPropertyValueCallback
		{
			get
			{
				return this.writeEngineeringUnitInfoPropertyValueCallbackField;
			}
			set
			{
				this.writeEngineeringUnitInfoPropertyValueCallbackField = value;
			}
		}

		/// <summary>
		/// True only when the backing state is the nested EngineeringUnitInfoState, not a plain
		/// PropertyState&lt;EUInformation&gt; adopted by an internal constructor.
		/// </summary>
		internal override bool IsChildAttachable()
		{
			return ContainerUnwrapper.ContentOrDefault(this) is OpcEngineeringUnitInfoPropertyNode.EngineeringUnitInfoState;
		}

		public OpcEngineeringUnitInfo ReadEngineeringUnitInfoValue(OpcReadVariableValueContext context)
		{
			return (OpcEngineeringUnitInfo)this.ReadValue(context);
		}

		public void WriteEngineeringUnitInfoValue(OpcWriteVariableValueContext context, OpcEngineeringUnitInfo value)
		{
			this.WriteValue(context, value);
		}

		/// <summary>
		/// Overridable hook; with no callback set it returns the same instance it was given.
		/// </summary>
		protected virtual OpcPropertyValue<OpcEngineeringUnitInfo> ReadEngineeringUnitInfoPropertyValueCore(OpcReadPropertyValueContext<OpcEngineeringUnitInfoPropertyNode> context, OpcPropertyValue<OpcEngineeringUnitInfo> value)
		{
			OpcReadEngineeringUnitInfoPropertyValueCallback opcReadEngineeringUnitInfoPropertyValueCallback = this.ReadEngineeringUnitInfoPropertyValueCallback;
			if (opcReadEngineeringUnitInfoPropertyValueCallback != null)
			{
				value = opcReadEngineeringUnitInfoPropertyValueCallback(context, value);
			}
			return value;
		}

		protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(OpcReadPropertyValueContext context, OpcPropertyValue<object> value)
		{
			// The base pipeline runs first, so the callback sees the value it already produced.
			value = base.ReadPropertyValueCore(context, value);
			OpcReadPropertyValueContext<OpcEngineeringUnitInfoPropertyNode> opcReadPropertyValueContext = new OpcReadPropertyValueContext<OpcEngineeringUnitInfoPropertyNode>(context.Owner, ContainerUnwrapper.ContentOrDefault<M.ISystemContext>(context), this, context.Range);
			OpcEngineeringUnitInfo opcEngineeringUnitInfo = value.Value as OpcEngineeringUnitInfo;
			// A missing timestamp becomes DateTime.MinValue, and a value that is not an
			// OpcEngineeringUnitInfo reaches the callback as null.
			OpcPropertyValue<OpcEngineeringUnitInfo> opcPropertyValue = new OpcPropertyValue<OpcEngineeringUnitInfo>(opcEngineeringUnitInfo, (value.Timestamp != null) ? value.Timestamp.GetValueOrDefault() : DateTime.MinValue, value.Status);
			OpcPropertyValue<OpcEngineeringUnitInfo> callbackValue = this.ReadEngineeringUnitInfoPropertyValueCore(opcReadPropertyValueContext, opcPropertyValue);
			// If the hook returns the instance it received, as when no callback is set, the base
			// result is passed on unchanged; otherwise the callback's value, timestamp and status
			// are copied into a new untyped value.
			if (opcPropertyValue != callbackValue)
			{
				value = new OpcPropertyValue<object>(callbackValue.Value, (callbackValue.Timestamp != null) ? callbackValue.Timestamp.GetValueOrDefault() : DateTime.MinValue, callbackValue.Status);
			}
			return value;
		}

		/// <summary>
		/// Write counterpart of the read hook; without a callback it passes the value through
		/// unchanged.
		/// </summary>
		protected virtual OpcPropertyValue<OpcEngineeringUnitInfo> WriteEngineeringUnitInfoPropertyValueCore(OpcWritePropertyValueContext<OpcEngineeringUnitInfoPropertyNode> context, OpcPropertyValue<OpcEngineeringUnitInfo> value)
		{
			OpcWriteEngineeringUnitInfoPropertyValueCallback opcWriteEngineeringUnitInfoPropertyValueCallback = this.WriteEngineeringUnitInfoPropertyValueCallback;
			if (opcWriteEngineeringUnitInfoPropertyValueCallback != null)
			{
				value = opcWriteEngineeringUnitInfoPropertyValueCallback(context, value);
			}
			return value;
		}

		/// <summary>
		/// Follows the same order as the read path: base write, then typed hook, then a rebuild
		/// only when the hook returned a different instance.
		/// </summary>
		protected sealed override OpcPropertyValue<object> WritePropertyValueCore(OpcWritePropertyValueContext context, OpcPropertyValue<object> value)
		{
			value = base.WritePropertyValueCore(context, value);
			OpcWritePropertyValueContext<OpcEngineeringUnitInfoPropertyNode> opcWritePropertyValueContext = new OpcWritePropertyValueContext<OpcEngineeringUnitInfoPropertyNode>(context.Owner, ContainerUnwrapper.ContentOrDefault<M.ISystemContext>(context), this, context.Range);
			OpcEngineeringUnitInfo opcEngineeringUnitInfo = value.Value as OpcEngineeringUnitInfo;
			OpcPropertyValue<OpcEngineeringUnitInfo> opcPropertyValue = new OpcPropertyValue<OpcEngineeringUnitInfo>(opcEngineeringUnitInfo, (value.Timestamp != null) ? value.Timestamp.GetValueOrDefault() : DateTime.MinValue, value.Status);
			OpcPropertyValue<OpcEngineeringUnitInfo> callbackValue = this.WriteEngineeringUnitInfoPropertyValueCore(opcWritePropertyValueContext, opcPropertyValue);
			if (opcPropertyValue != callbackValue)
			{
				value = new OpcPropertyValue<object>(callbackValue.Value, (callbackValue.Timestamp != null) ? callbackValue.Timestamp.GetValueOrDefault() : DateTime.MinValue, callbackValue.Status);
			}
			return value;
		}

		internal sealed class EngineeringUnitInfoState : M.PropertyState<M.EUInformation>
		{
			public EngineeringUnitInfoState(IOpcNode parent) : base(NodeStateBinder.ToNodeState(parent))
			{
			}

			/// <summary>
			/// After the base read, a value whose element type implements the interface named by
			/// the string table is replaced by the type given as that interface's first generic
			/// argument, taking each element's Content.
			/// </summary>
			protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange range, Opc.Ua.QualifiedName encoding, ref object value, ref DateTime timestamp)
			{
				Opc.Ua.ServiceResult result = base.ReadValueAttribute(context, range, encoding, ref value, ref timestamp);
				if (value != null)
				{
					Type valueType = value.GetType();
					Type elementType = valueType;
					if (valueType.IsArray)
					{
						elementType = valueType.GetElementType();
					}
					Type @interface = elementType.GetInterface(StringTable.Lookup(414791958));
					if (@interface != null)
					{
						// The interface's first generic argument becomes the element type of the
						// array built below.
						elementType = @interface.GetGenericArguments()[0];
						if (valueType.IsArray)
						{
							Array sourceArray = (Array)value;
							Array contentArray = (Array)Activator.CreateInstance(elementType.MakeArrayType(), new object[]
							{
								sourceArray.Length
							});
							// Elements that are not IOpcContainer are skipped, so their slots keep
							// the new array's default entry.
							for (int i = 0; i < sourceArray.Length; i++)
							{
								IOpcContainer opcContainer = sourceArray.GetValue(i) as IOpcContainer;
								if (opcContainer != null)
								{
									contentArray.SetValue(opcContainer.Content, i);
								}
							}
							value = contentArray;
						}
						else
						{
							IOpcContainer opcContainer = value as IOpcContainer;
							if (opcContainer == null)
							{
								// A single value that has the interface but is not an
								// IOpcContainer is read as null.
								value = null;
							}
							else
							{
								value = opcContainer.Content;
							}
						}
					}
				}
				return result;
			}

			protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange range, object value, Opc.Ua.StatusCode statusCode, DateTime timestamp)
			{
				// Conversion applies only when the property's data type is DataValue; any other
				// data type passes the value to the base write untouched.
				if (this.DataType == Opc.Ua.DataTypeIds.DataValue)
				{
					Opc.Ua.DataValue[] dataValues = value as Opc.Ua.DataValue[];
					if (dataValues == null)
					{
						Opc.Ua.DataValue dataValue = value as Opc.Ua.DataValue;
						if (dataValue == null)
						{
							// Values that are already OpcValue or OpcValue[], and null, are left
							// as they are; anything else is wrapped in a single OpcValue.
							if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
								value = new OpcValue(value);
						}
						else
						{
							value = new OpcValue(dataValue);
						}
					}
					else
					{
						// The OpcValue array has the same length as the input; null DataValue
						// entries stay null.
						OpcValue[] opcValues = new OpcValue[dataValues.Length];
						for (int i = 0; i < dataValues.Length; i++)
						{
							Opc.Ua.DataValue dataValue = dataValues[i];
							if (dataValue != null)
							{
								opcValues[i] = new OpcValue(dataValue);
							}
						}
						value = opcValues;
					}
				}
				return base.WriteValueAttribute(context, range, value, statusCode, timestamp);
			}
		}
	}
}
