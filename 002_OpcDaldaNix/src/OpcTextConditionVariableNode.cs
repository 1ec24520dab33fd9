/*
 * Presents an OPC UA condition variable holding localized text as a node whose Value is an
 * OpcText. The node's state is a ConditionVariableStateAdapter. Public constructors create one
 * under the given parent, and the registered factories create one with no parent. The internal
 * constructors instead wrap an existing state and read name, id and parent from it. Value keeps
 * m_value and the state's LocalizedText in step, and the adapter unwraps container values after
 * reads and wraps written values in OpcValue for DataValue-typed variables.
 */
using System;
using UAConditionVariableState = Opc.Ua.ConditionVariableState<Opc.Ua.LocalizedText>;

namespace Opc.DaldaNix
{
    public class OpcTextConditionVariableNode : OpcConditionVariableNode, IStateHolder<UAConditionVariableState>, IOpcContainer<UAConditionVariableState>, IOpcContainer
    {
        /// <summary>
        /// Cached OpcText for the state's value; the Value getter replaces it whenever its
        /// LocalizedText no longer matches the state's.
        /// </summary>
        private OpcText m_value;

        /// <summary>
        /// Lets OpcNode build a fresh parentless adapter when asked for either the state type or
        /// the adapter type; as a static constructor it runs once, before the class is first used.
        /// </summary>
        static OpcTextConditionVariableNode()
        {
            OpcNode.RegisterFactory<UAConditionVariableState>(context => new ConditionVariableStateAdapter(null));
            OpcNode.RegisterFactory<ConditionVariableStateAdapter>(context => new ConditionVariableStateAdapter(null));
        }

		public OpcTextConditionVariableNode(OpcName name) : this(name, (OpcNodeId)null) { }

		public OpcTextConditionVariableNode(OpcName name, OpcText value) : this(name, null, value) { }

		public OpcTextConditionVariableNode(OpcName name, OpcNodeId id) : this(name, id, OpcText.Null) { }

		public OpcTextConditionVariableNode(OpcName name, OpcNodeId id, OpcText value) : this(null, name, id, value) { }

		public OpcTextConditionVariableNode(IOpcNode parent, OpcName name) : this(parent, name, OpcText.Null) { }

		public OpcTextConditionVariableNode(IOpcNode parent, OpcName name, OpcText value) : this(parent, name, null, value) { }

		public OpcTextConditionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, null) { }

        /// <summary>
        /// Every public constructor ends here: a new adapter parented to parent becomes the node's
        /// state before the value is stored, while DataTypeId and ValueRank are left to
        /// InitializeDefaults. A null value, as passed by the parent/name/id overload, becomes
        /// OpcText.Null.
        /// </summary>
        public OpcTextConditionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcText value) : this(new ConditionVariableStateAdapter(parent), parent, name, id)
		{
			if (value == null)
            {
				this.m_value = OpcText.Null;
            }
            else
            {
                this.m_value = value;
            }
            // Assigning through the property also writes the LocalizedText into the adapter, not
            // only into the cache.
            this.Value = this.m_value;
        }

		/// <summary>
		/// Wraps an existing state; when content is null, name and id are null rather than read
		/// from BrowseName and NodeId.
		/// </summary>
		internal OpcTextConditionVariableNode(UAConditionVariableState content)
			: this(content, (content != null) ? BrowseNameConverter.ToOpcName(content.BrowseName) : null) { }

		internal OpcTextConditionVariableNode(UAConditionVariableState content, OpcName name)
			: this(content, name, (content != null) ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

		internal OpcTextConditionVariableNode(UAConditionVariableState content, OpcName name, OpcNodeId id)
			: this(content, NodeStateExtensions.GetParentNode(content), name, id) { }

		internal OpcTextConditionVariableNode(UAConditionVariableState content, IOpcNode parent, OpcName name)
			: this(content, parent, name, (content != null) ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

		internal OpcTextConditionVariableNode(UAConditionVariableState content, IOpcNode parent, OpcName name, OpcNodeId id)
			: base(content, parent, name, id) { }

		UAConditionVariableState IOpcContainer<UAConditionVariableState>.Content
		{
			get { return this.GetState<UAConditionVariableState>(); }
		}

		public OpcText Value
		{
			// Compares the cached text's LocalizedText with the state's, so an edit made on the
			// state outside this property is picked up as a new OpcText cast from it; when they
			// match, the same cached instance is returned.
			get
			{
                UAConditionVariableState content = this.GetState<UAConditionVariableState>();

				if (OpcContainerExtensions.ContentOrDefault<Opc.Ua.LocalizedText>(this.m_value) != content.Value)
                {
                    this.m_value = (OpcText)content.Value;
                }

                return this.m_value;
			}
			// Stores the wrapper and the state's LocalizedText together, so the getter afterwards
			// finds them equal and returns this instance.
			set
			{
                UAConditionVariableState content = this.GetState<UAConditionVariableState>();

                this.m_value = value;
                content.Value = OpcContainerExtensions.ContentOrDefault<Opc.Ua.LocalizedText>(value);
			}
		}

        /// <summary>
        /// Reads through the base node and casts the boxed result to OpcText; any other non-null
        /// type makes the cast throw.
        /// </summary>
        public OpcText ReadTextValue(OpcReadVariableValueContext context)
		{
			return (OpcText)base.ReadValue(context);
		}

        public void WriteTextValue(OpcWriteVariableValueContext context, OpcText value)
		{
			base.WriteValue(context, value);
		}

        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            // Applies LocalizedText and ValueRank -1 (scalar) when WasInitialized() is false or no
            // DataTypeId is set, so a data type already carried by a wrapped state is left alone.
            if (!this.WasInitialized() || this.DataTypeId == null)
            {
                this.DataTypeId = OpcDataTypes.LocalizedText;
                this.ValueRank = -1;
            }
        }

        internal sealed class ConditionVariableStateAdapter : UAConditionVariableState
		{
            public ConditionVariableStateAdapter(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent)) { }

			protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref DateTime timestamp)
			{
                // The base read runs first; only the value it yields is rewritten, and its
                // ServiceResult and timestamp come back untouched.
                Opc.Ua.ServiceResult result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);

                if (value != null)
                {
                    Type valueType = value.GetType();
                    Type valueElementType = valueType;

                    if (valueType.IsArray)
                    {
                        valueElementType = valueType.GetElementType();
                    }

                    // Found by name, which matches whichever closed IOpcContainer<T> the type
                    // implements; GetInterface throws AmbiguousMatchException if it implements
                    // more than one.
                    Type valueInterface = valueElementType.GetInterface(typeof(IOpcContainer<>).FullName);

                    if (valueInterface != null)
                    {
                        valueElementType = valueInterface.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            Array temporaryValue = (Array)value;
                            // Builds a T[] of the same length, T being the container's generic
                            // argument; for example, three containers with a null in the middle
                            // give a T[3] whose entry 1 keeps its default.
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
				// Conversion applies only when the variable's data type is DataValue: a
				// DataValue[] becomes an OpcValue[] of equal length with null entries left null, a
				// single DataValue becomes one OpcValue, and any other non-null value not already
				// an OpcValue or OpcValue[] is wrapped in one.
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
