/*
 * Presents an OPC UA base data variable holding localized text as a node whose Value is an
 * OpcText. The state is a VariableStateAdapter created by the public constructors or the
 * registered factories, or an existing state wrapped by the internal constructors. Value mirrors
 * the state's LocalizedText in m_value, and the adapter unwraps container values after reads and
 * wraps written values in OpcValue for DataValue-typed variables.
 */
using System;
using UABaseDataVariableState = Opc.Ua.BaseDataVariableState<Opc.Ua.LocalizedText>;

namespace Opc.DaldaNix
{
	public class OpcTextVariableNode : OpcDataVariableNode, IStateHolder<UABaseDataVariableState>, IOpcContainer<UABaseDataVariableState>, IOpcContainer
	{
		/// <summary>
		/// Cached OpcText; the Value getter re-creates it from the state when their LocalizedText
		/// differs.
		/// </summary>
		private OpcText m_value;

        /// <summary>
        /// Maps both the state type and the adapter type to a new adapter without a parent for
        /// OpcNode's factory lookup.
        /// </summary>
        static OpcTextVariableNode()
        {
            OpcNode.RegisterFactory<UABaseDataVariableState>(context => new VariableStateAdapter(null));
            OpcNode.RegisterFactory<VariableStateAdapter>(context => new VariableStateAdapter(null));
        }

		public OpcTextVariableNode(OpcName name) : this(name, (OpcNodeId)null) { }

		public OpcTextVariableNode(OpcName name, OpcText value) : this(name, null, value) { }

		public OpcTextVariableNode(OpcName name, OpcNodeId id) : this(name, id, OpcText.Null) { }

		public OpcTextVariableNode(OpcName name, OpcNodeId id, OpcText value) : this(null, name, id, value) { }

		public OpcTextVariableNode(IOpcNode parent, OpcName name) : this(parent, name, OpcText.Null) { }

		public OpcTextVariableNode(IOpcNode parent, OpcName name, OpcText value) : this(parent, name, null, value) { }

		public OpcTextVariableNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, OpcText.Null) { }

		/// <summary>
		/// Target of every public constructor; the base constructor has already installed the new
		/// adapter, so setting ValueRank -1 (scalar), DataTypeId LocalizedText and finally Value
		/// all act on that state. A null value becomes OpcText.Null.
		/// </summary>
		public OpcTextVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcText value) : this(new VariableStateAdapter(parent), parent, name, id)
		{
            this.ValueRank = -1;

            if (value == null)
			{
				this.m_value = OpcText.Null;
			}
			else
			{
				this.m_value = value;
			}

            this.DataTypeId = OpcDataTypes.LocalizedText;
			this.Value = this.m_value;
		}

		/// <summary>
		/// Wraps an existing state; name and id come from its BrowseName and NodeId, or stay null
		/// when content is null, and the parent is resolved through GetParentNode.
		/// </summary>
		internal OpcTextVariableNode(UABaseDataVariableState content)
			: this(content, (content != null) ? BrowseNameConverter.ToOpcName(content.BrowseName) : null) { }

		internal OpcTextVariableNode(UABaseDataVariableState content, OpcName name)
			: this(content, name, (content != null) ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

		internal OpcTextVariableNode(UABaseDataVariableState content, OpcName name, OpcNodeId id)
			: this(content, NodeStateExtensions.GetParentNode(content), name, id) { }

		internal OpcTextVariableNode(UABaseDataVariableState content, IOpcNode parent, OpcName name)
			: this(content, parent, name, (content != null) ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

		internal OpcTextVariableNode(UABaseDataVariableState content, IOpcNode parent, OpcName name, OpcNodeId id)
			: base(content, parent, name, id) { }

		UABaseDataVariableState IOpcContainer<UABaseDataVariableState>.Content
		{
			get { return this.GetState<UABaseDataVariableState>(); }
		}

		public OpcText Value
		{
			get
			{
                UABaseDataVariableState content = this.GetState<UABaseDataVariableState>();

				// A change made on the state directly makes the contents differ, so a new OpcText
				// is cast from the state's value; otherwise the cached instance is returned.
				if (OpcContainerExtensions.ContentOrDefault<Opc.Ua.LocalizedText>(this.m_value) != content.Value)
                {
                    this.m_value = (OpcText)content.Value;
                }

                return this.m_value;
			}
			// Updates cache and state together so the getter's comparison holds.
			set
			{
				UABaseDataVariableState content = this.GetState<UABaseDataVariableState>();

                this.m_value = value;
				content.Value = OpcContainerExtensions.ContentOrDefault<Opc.Ua.LocalizedText>(value);
			}
		}

		/// <summary>
		/// Casts the base read result; a non-null value of another type makes the cast throw.
		/// </summary>
		public OpcText ReadTextValue(OpcReadVariableValueContext context)
		{
			return (OpcText)base.ReadValue(context);
		}
        
        public void WriteTextValue(OpcWriteVariableValueContext context, OpcText value)
		{
			base.WriteValue(context, value);
		}
        
        internal sealed class VariableStateAdapter : UABaseDataVariableState
		{
            public VariableStateAdapter(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent)) { }

            /// <summary>
            /// Runs the base read, then replaces a container, or an array of containers, with its
            /// content: for instance an array of two containers becomes a T[2] of their Content
            /// values, T taken from the IOpcContainer&lt;T&gt; found by name. Non-container values
            /// and the returned ServiceResult pass through untouched.
            /// </summary>
            protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref DateTime timestamp)
			{
                Opc.Ua.ServiceResult result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);

                if (value != null)
                {
                    Type valueType = value.GetType();
                    Type valueElementType = valueType;

                    if (valueType.IsArray)
                    {
                        valueElementType = valueType.GetElementType();
                    }

                    Type valueInterface = valueElementType.GetInterface(typeof(IOpcContainer<>).FullName);

                    if (valueInterface != null)
                    {
                        valueElementType = valueInterface.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            Array temporaryValue = (Array)value;
                            Array closedValue = (Array)Activator.CreateInstance(valueElementType.MakeArrayType(), temporaryValue.Length);

                            for (int i = 0; i < temporaryValue.Length; i++)
                            {
                                IOpcContainer temporaryItemValue = temporaryValue.GetValue(i) as IOpcContainer;

                                if (temporaryItemValue != null)
                                {
                                    closedValue.SetValue(temporaryItemValue.Content, i);
                                }
                            }

                            value = closedValue;
                        }
                        else
                        {
                            IOpcContainer temporaryItemValue = value as IOpcContainer;

                            // A value that is not a non-generic IOpcContainer becomes null here.
                            if (temporaryItemValue == null)
                            {
                                value = null;
                            }
                            else
                            {
                                value = temporaryItemValue.Content;
                            }
                        }
                    }
                }

                return result;
			}

			protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, object value, Opc.Ua.StatusCode statusCode, DateTime timestamp)
			{
				// Conversion happens only for DataValue-typed variables: DataValue and DataValue[]
				// become OpcValue and OpcValue[] with null entries kept null, other values not
				// already OpcValue or OpcValue[] are wrapped, and null is passed on as null.
				if (base.DataType == Opc.Ua.DataTypeIds.DataValue)
                {
					if (value is Opc.Ua.DataValue[] temporaryValues)
                    {
						OpcValue[] temporaryClosedValues = new OpcValue[temporaryValues.Length];

						for (int i = 0; i < temporaryValues.Length; i++)
                        {
                            Opc.Ua.DataValue temporaryItemValue = temporaryValues[i];

							if (temporaryItemValue != null)
                            {
                                temporaryClosedValues[i] = new OpcValue(temporaryItemValue);
                            }
                        }

						value = temporaryClosedValues;
					}
                    else if (value is Opc.Ua.DataValue temporaryValue)
                    {
                        value = new OpcValue(temporaryValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        value = new OpcValue(value);
                    }
                }

				return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
			}
		}
	}
}
