/*
 * A data variable node whose OPC UA state is a NodeFactory, a BaseDataVariableState subclass that
 * converts values on the way in and out. The public constructors create a NodeFactory under the
 * given parent and set array dimensions, value rank and value from the initial value. The internal
 * constructors wrap an existing state, taking name, id and parent from it when they are not given.
 * Reads replace IOpcContainer wrappers with their content, and writes to a DataValue-typed
 * variable wrap incoming values in OpcValue. During creation, an enumeration variable with empty
 * EnumStrings gets them from the enum type of its current value.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Opc.Ua;

    public class OpcDataVariableNode
      : OpcVariableNode
      , IStateHolder<BaseDataVariableState>
      , IOpcContainer<BaseDataVariableState>
      , IOpcContainer
    {
        /// <summary>
        /// Both BaseDataVariableState and NodeFactory requests produce a parentless NodeFactory, so
        /// states built through OpcNode's factories get the same read and write conversions.
        /// </summary>
        static OpcDataVariableNode()
        {
            OpcNode.RegisterFactory<BaseDataVariableState>(_ => new NodeFactory(null));
            OpcNode.RegisterFactory<NodeFactory>(_ => new NodeFactory(null));
        }

        public OpcDataVariableNode(OpcName name)
          : this(name, default(OpcNodeId))
        {
        }

        public OpcDataVariableNode(OpcName name, Object value)
          : this(name, default(OpcNodeId), value)
        {
        }

        public OpcDataVariableNode(OpcName name, OpcNodeId id)
          : this(name, id, default(Object))
        {
        }

        public OpcDataVariableNode(OpcName name, OpcNodeId id, Object value)
          : this(null, name, id, value)
        {
        }

        public OpcDataVariableNode(IOpcNode parent, OpcName name)
          : this(parent, name, default(OpcNodeId), default(Object))
        {
        }

        public OpcDataVariableNode(IOpcNode parent, OpcName name, Object value)
          : this(parent, name, default(OpcNodeId), value)
        {
        }

        public OpcDataVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
          : this(parent, name, id, default(Object))
        {
        }

        /// <summary>
        /// Every public constructor ends here, with a null parent when none is given. Dimensions
        /// and rank are taken from the initial value before Value is set, and a null value is
        /// replaced by GetDefaultValue&lt;Object&gt;.
        /// </summary>
        public OpcDataVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, Object value)
          : this(new NodeFactory(parent), parent, name, id)
        {
            this.ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            this.ValueRank = OpcDataTypes.GetValueRank(value);

            if (Object.Equals(value, null))
            {
                this.Value = OpcDataTypes.GetDefaultValue(value);
            }
            else
            {
                this.Value = value;
            }
        }

        /// <summary>
        /// Creates an instance of this object based on the specified state.
        /// </summary>
        /// <param name="state">The variable state.</param>
        internal OpcDataVariableNode(BaseDataVariableState state)
          : this(state, state?.BrowseName.ToOpc())
        {
        }

        /// <summary>
        /// The id comes from the state's NodeId when a state is given and is null otherwise.
        /// </summary>
        internal OpcDataVariableNode(BaseDataVariableState state, OpcName name)
          : this(state, name, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null)
        {
        }

        /// <summary>
        /// The parent is resolved from the state itself.
        /// </summary>
        internal OpcDataVariableNode(BaseDataVariableState state, OpcName name, OpcNodeId id)
          : this(state, NodeStateExtensions.GetParentNode(state), name, id)
        {
        }

        internal OpcDataVariableNode(BaseDataVariableState state, IOpcNode parent, OpcName name)
          : this(state, parent, name, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null)
        {
        }

        internal OpcDataVariableNode(BaseDataVariableState state, IOpcNode parent, OpcName name, OpcNodeId id)
          : base(state, parent, name, id)
        {
        }

        /// <summary>
        /// Creates an instance of this object based on the specified state and model. The model is
        /// not kept: the node is the one the constructor without a model makes.
        /// </summary>
        internal OpcDataVariableNode(BaseDataVariableState state, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
          : this(state, parent, name, id)
        {
        }

        #region Node Properties
        /// <summary>
        /// Exposes the state held by the base node, typed as BaseDataVariableState.
        /// </summary>
        BaseDataVariableState IOpcContainer<BaseDataVariableState>.Content
        {
          get => base.GetState<BaseDataVariableState>();
        }
        #endregion

        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.BaseDataVariableId;

        [SuppressMessage("Style", "IDE0019:Use pattern matching", Justification = "<Pending>")]
        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            var state = this.GetState<BaseDataVariableState>();
            var enumStrings = state.EnumStrings;

            if (this.DataType == OpcDataType.Enumeration &&
                enumStrings != null &&
                enumStrings.Value == null)
            {
                var value = this.Value;
                var type = value != null ? ValueConversions.GetContainedType(value) : null;

                if (type != null && type.IsEnum)
                {
                    state.EnumStrings.Value = OpcDataTypes.GetEnumStrings(type);
                }
            }
        }

        /// <summary>
        /// State class that converts between the wrapper types this library uses and the forms the
        /// base state handles.
        /// </summary>
        internal sealed class NodeFactory : BaseDataVariableState
        {
            public NodeFactory(IOpcNode parent)
              : base(NodeStateExtensions.ToNodeState(parent))
            {
            }

            [SuppressMessage("Style", "IDE0019:Use pattern matching", Justification = "<Pending>")]
            [SuppressMessage("Style", "IDE0038:Use pattern matching", Justification = "<Pending>")]
            [SuppressMessage("Style", "IDE0011:Add braces", Justification = "<Pending>")]
            [SuppressMessage("Style", "IDE0020:Use pattern matching", Justification = "<Pending>")]
            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref Object value, ref System.DateTime timestamp)
            {
                var status = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);

                if (value != null)
                {
                    var valueType = value.GetType();
                    var itemType = valueType;
                    
                    if (valueType.IsArray) itemType = valueType.GetElementType();

                    // The interface is found by its name, and its generic argument gives the
                    // content type.
                    var containerType = itemType.GetInterface(typeof(IOpcContainer<>).Name);

                    if (containerType != null)
                    {
                        itemType = containerType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var clipArray = (Array)value;
                            var realArray = (Array)Activator.CreateInstance(itemType.MakeArrayType(), clipArray.Length);

                            for (var i = 0; i < clipArray.Length; i++)
                            {
                                var container = clipArray.GetValue(i) as IOpcContainer;

                                if (container != null)
                                {
                                    realArray.SetValue(container.Content, i);
                                }
                            }

                            value = realArray;
                        }
                        else
                        {
                            var container = value as IOpcContainer;

                            if (container != null)
                            {
                                value = container.Content;
                            }
                            else
                            {
                                value = null;
                            }
                        }
                    }
                }

                return status;
            }

            /// <summary>
            /// Only for variables typed DataValue: DataValue objects, single or in arrays, are
            /// wrapped in OpcValue, and other non-null values are wrapped too. Values already
            /// OpcValue or OpcValue[] pass as they are, and null array entries stay null, before
            /// the base write stores the result.
            /// </summary>
            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, Object value, StatusCode statusCode, System.DateTime timestamp)
            {
                if (this.DataType == DataTypeIds.DataValue)
                {
                    if (value is DataValue[] values)
                    {
                        var convertedValues = new OpcValue[values.Length];

                        for (var i = 0; i < values.Length; i++)
                        {
                            var n = values[i];

                            if (n == null) continue;

                            convertedValues[i] = new OpcValue(n);
                        }

                        value = convertedValues;
                    }
                    else
                    {
                        if (value is DataValue v)
                        {
                            value = new OpcValue(v);
                        }
                        else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                        {
                            value = new OpcValue(value);
                        }
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}
