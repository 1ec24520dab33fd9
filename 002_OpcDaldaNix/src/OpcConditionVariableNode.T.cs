/*
 * Gives a condition variable node a value typed as T. The constructors either build a new adapter
 * state or wrap an existing ConditionVariableState<T>. Value casts the untyped base value to T,
 * and DataType falls back to the built-in type mapped from T when the base holds none. Static
 * factories let the node system create the adapter for either state type. The nested adapter
 * unwraps IOpcContainer values on read and wraps DataValue writes in OpcValue. The data type id is
 * resolved from T in InitializeDefaults and again after the base part of PreserveAndCreate.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcConditionVariableNode<T> : OpcConditionVariableNode
    {
        #region Constructors

        /// <summary>
        /// Runs once for each closed T. Both registrations ignore the context and return an adapter
        /// built with a null parent, so every factory-made state starts without a parent node
        /// state.
        /// </summary>
        static OpcConditionVariableNode()
        {
            OpcNode.RegisterFactory<ConditionVariableState<T>>((context) =>
            {
                return new ConditionVariableStateAdapter<T>(null);
            });

            OpcNode.RegisterFactory<ConditionVariableStateAdapter<T>>((context) =>
            {
                return new ConditionVariableStateAdapter<T>(null);
            });
        }

        /// <summary>
        /// Every public constructor ends in the four-argument one. A missing parent or id becomes
        /// null, and a missing value becomes default(T).
        /// </summary>
        public OpcConditionVariableNode(OpcName name)
            : this(name, null)
        {
        }

        public OpcConditionVariableNode(OpcName name, T value)
            : this(name, null, value)
        {
        }

        public OpcConditionVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, default(T))
        {
        }

        public OpcConditionVariableNode(OpcName name, OpcNodeId id, T value)
            : this(null, name, id, value)
        {
        }

        public OpcConditionVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, default(T))
        {
        }

        public OpcConditionVariableNode(IOpcNode parent, OpcName name, T value)
            : this(parent, name, null, value)
        {
        }

        public OpcConditionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default(T))
        {
        }

        /// <summary>
        /// The state comes from UaTypeConverter, which is given the open adapter type and the
        /// parent as its IOpcNode argument. It reaches the private constructor typed as the untyped
        /// ConditionVariableState.
        /// </summary>
        public OpcConditionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(UaTypeConverter.CreateWithArguments<ConditionVariableState, T>(typeof(OpcConditionVariableNode<>.ConditionVariableStateAdapter<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), parent, name, id)
        {
            // Array dimensions and value rank are taken from the passed value instance, not from T
            // alone, so the shape follows what the caller actually supplied.
            ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>(value);
            ValueRank = OpcDataTypes.GetValueRank<T>(value);

            var defaultValue = OpcDataTypes.GetDefaultValue<T>(value);
            // Value is assigned only when it differs from what GetDefaultValue returns for it. A
            // value equal to that default is skipped, and the value set during base initialization
            // stays.
            if (!Equals(value, defaultValue))
            {
                Value = value;
            }
        }

        /// <summary>
        /// These constructors wrap an existing state. A name or id that is not given is read from
        /// the state's BrowseName or NodeId, and a null state yields a null name and id.
        /// </summary>
        internal OpcConditionVariableNode(ConditionVariableState<T> node)
            : this(node, (node != null) ? BrowseNameConverter.ToOpcName(node.BrowseName) : null)
        {
        }

        internal OpcConditionVariableNode(ConditionVariableState<T> node, OpcName name)
            : this(node, name, (node != null) ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }

        internal OpcConditionVariableNode(ConditionVariableState<T> node, OpcName name, OpcNodeId id)
            : this(node, NodeStateExtensions.GetParentNode(node), name, id)
        {
        }

        internal OpcConditionVariableNode(ConditionVariableState<T> node, IOpcNode parent, OpcName name)
            : this(node, parent, name, (node != null) ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }

        internal OpcConditionVariableNode(ConditionVariableState<T> node, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(node, parent, name, id)
        {
        }

        /// <summary>
        /// Private end of the public chain. It accepts the untyped state that UaTypeConverter
        /// returns.
        /// </summary>
        private OpcConditionVariableNode(ConditionVariableState node, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(node, parent, name, id)
        {
        }

        #endregion
        #region Properties

        public override OpcDataType DataType
        {
            get
            {
                var dataType = base.DataType;
                // Only a default data type triggers the fallback, so any value written through the
                // setter is returned instead.
                if (dataType == default)
                {
                    dataType = (OpcDataType)TypeInfo.Construct(UaTypeConverter.ToUaType(typeof(T))).BuiltInType;
                }

                return dataType;
            }
            set
            {
                base.DataType = value;
            }
        }

        /// <summary>
        /// Hides the base Value with a cast to T. A stored object that is not a T throws
        /// InvalidCastException, and a null stored value throws when T is a non-nullable value
        /// type.
        /// </summary>
        public new T Value
        {
            get
            {
                return (T)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Reads through the context and casts the result to T, under the same rules as the Value
        /// getter.
        /// </summary>
        public T ReadGenericValue(OpcReadVariableValueContext context)
        {
            return (T)this.ReadValue(context);
        }

        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
        {
            this.WriteValue(context, value);
        }

        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            // The data type id is resolved from T before the shape is set.
            this.ResolveDataTypeIdFromType<T>(OpcContext.Empty);
            // Shape and default value are reset only on a first initialization or when no value is
            // stored, so an existing value survives a later call.
            if (!WasInitialized() || base.Value == null)
            {
                ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>();
                ValueRank = OpcDataTypes.GetValueRank<T>();
                Value = OpcDataTypes.GetDefaultValue<T>();
            }
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);
            // Runs after the base so the id resolved from T is the last one applied, this time
            // with the caller's context.
            this.ResolveDataTypeIdFromType<T>(context);
        }

        #endregion
        #region Types

        /// <summary>
        /// T1 only sets the value type of the base state. The read and write conversions match
        /// those of the untyped adapter.
        /// </summary>
        internal sealed class ConditionVariableStateAdapter<T1> : ConditionVariableState<T1>
        {
            #region Constructors

            public ConditionVariableStateAdapter(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            {
            }

            #endregion
            #region Methods

            protected override ServiceResult ReadValueAttribute(
                ISystemContext context, 
                NumericRange indexRange, 
                QualifiedName dataEncoding,
                ref object value,
                ref DateTime timestamp)
            {
                // After the base read, a value whose type implements IOpcContainer<> is replaced
                // by its content, so the reader receives the wrapped stack object.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);
                if (value != null)
                {
                    var type = value.GetType();
                    var contentType = type;
                    if (type.IsArray)
                    {
                        contentType = type.GetElementType();
                    }

                    // The interface is looked up by name on the element type, so an array of
                    // wrappers is recognised through its element type.
                    var containerType = contentType.GetInterface("IOpcContainer`1");
                    if (containerType != null)
                    {
                        contentType = containerType.GetGenericArguments()[0];
                        if (type.IsArray)
                        {
                            var container = (Array)value;
                            // Example: an array of three wrappers whose generic argument is
                            // ContentFilter becomes a ContentFilter[3]. Entries that are not
                            // IOpcContainer stay null.
                            var content = (Array)Activator.CreateInstance(contentType.MakeArrayType(), container.Length);
                            for (int i = 0; i < container.Length; i++)
                            {
                                var element = container.GetValue(i) as IOpcContainer;
                                if (element != null)
                                {
                                    content.SetValue(element.Content, i);
                                }
                            }

                            value = content;
                        }
                        else
                        {
                            // A value whose type has the generic interface but is not the
                            // non-generic IOpcContainer is read as null.
                            var container = value as IOpcContainer;
                            if (container == null)
                            {
                                value = null;
                            }
                            else
                            {
                                value = container.Content;
                            }
                        }
                    }
                }
    
                return result;
            }

            protected override ServiceResult WriteValueAttribute(
                ISystemContext context, 
                NumericRange indexRange, 
                object value, 
                StatusCode statusCode, 
                DateTime timestamp)
            {
                // Only a DataValue data type is converted. A DataValue[2] becomes an OpcValue[2]
                // with null entries kept null, a single DataValue becomes one OpcValue, and any
                // other non-null value not already an OpcValue or OpcValue[] is wrapped. Every
                // other data type reaches the base unchanged.
                if (DataType == DataTypeIds.DataValue)
                {
                    var values = value as DataValue[];
                    if (values == null)
                    {
                        var singleValue = value as DataValue;
                        if (singleValue == null)
                        {
                            if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                                value = new OpcValue(value);
                        }
                        else
                        {
                            value = new OpcValue(singleValue);
                        }
                    }
                    else
                    {
                        var arrayValues = new OpcValue[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            var element = values[i];
                            if (element != null)
                            {
                                arrayValues[i] = new OpcValue(element);
                            }
                        }

                        value = arrayValues;
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }

            #endregion
        }
        #endregion
    }
}
