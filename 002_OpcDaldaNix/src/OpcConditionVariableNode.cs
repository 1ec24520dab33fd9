/*
 * Represents an untyped condition variable node that holds an object value and exposes its
 * SourceTimestamp child property. The timestamp is kept in a cached field. The getter refreshes
 * that field from the state once the node is applied, and the setter writes both the state child
 * and the cache. PreserveAndCreate runs the base first, then builds a property node over the new
 * child and copies the cached timestamp into it. SourceTimestampNode rebuilds its wrapper whenever
 * the state's child object changes, and FindChildNode routes the name SourceTimestamp to it. The
 * nested adapter unwraps container values on read and wraps DataValue writes in OpcValue.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcConditionVariableNode : OpcDataVariableNode, IStateHolder<ConditionVariableState>, IOpcContainer<ConditionVariableState>
    {
        /// <summary>
        /// Holds the timestamp before the node is applied. Afterwards it holds the last non-null
        /// value read from the state or set through the property.
        /// </summary>
        DateTime cachedSourceTimestamp;
        /// <summary>
        /// Wrapper around the state's SourceTimestamp child. It is replaced whenever that child
        /// object changes.
        /// </summary>
        OpcPropertyNode<DateTime> cachedSourceTimestampNode;
        #region Constructors

        /// <summary>
        /// Runs once for the class. Both the plain state type and the adapter type map to a new
        /// adapter with a null parent.
        /// </summary>
        static OpcConditionVariableNode()
        {
            OpcNode.RegisterFactory<ConditionVariableState>((context) =>
            {
                return new ConditionVariableStateAdapter(null);
            });

            OpcNode.RegisterFactory<ConditionVariableStateAdapter>((context) =>
            {
                return new ConditionVariableStateAdapter(null);
            });
        }

        /// <summary>
        /// Every public constructor ends in the four-argument one, with null for a missing parent,
        /// id or value.
        /// </summary>
        public OpcConditionVariableNode(OpcName name)
            : this(name, null)
        {
        }

        public OpcConditionVariableNode(OpcName name, object value)
            : this(name, null, value)
        {
        }

        public OpcConditionVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, null)
        {
        }

        public OpcConditionVariableNode(OpcName name, OpcNodeId id, object value)
            : this(null, name, id, value)
        {
        }

        public OpcConditionVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, (object)null)
        {
        }

        public OpcConditionVariableNode(IOpcNode parent, OpcName name, object value)
            : this(parent, name, null, value)
        {
        }

        public OpcConditionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, null)
        {
        }

        /// <summary>
        /// Unlike the generic class, the value here is stored directly rather than compared to a
        /// default. Only a null value is replaced, by GetDefaultValue&lt;object&gt;(null).
        /// </summary>
        public OpcConditionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new ConditionVariableStateAdapter(parent), parent, name, id)
        {
            // Shape is derived from the passed object, so an array argument gives the node an
            // array shape.
            ArrayDimensions = OpcDataTypes.GetArrayDimensions<object>(value);
            ValueRank = OpcDataTypes.GetValueRank<object>(value);

            if (Equals(value, null))
            {
                Value = OpcDataTypes.GetDefaultValue<object>(value);
            }
            else
            {
                Value = value;
            }
        }

        /// <summary>
        /// These constructors wrap an existing state. A name, id or parent that is not given is
        /// read from the state, and a null state yields a null name and id.
        /// </summary>
        internal OpcConditionVariableNode(ConditionVariableState node)
            : this(node, (node != null) ? BrowseNameConverter.ToOpcName(node.BrowseName) : null)
        {
        }

        internal OpcConditionVariableNode(ConditionVariableState node, OpcName name)
            : this(node, name, (node != null) ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }

        internal OpcConditionVariableNode(ConditionVariableState node, OpcName name, OpcNodeId id)
            : this(node, NodeStateExtensions.GetParentNode(node), name, id)
        {
        }

        internal OpcConditionVariableNode(ConditionVariableState node, IOpcNode parent, OpcName name)
            : this(node, parent, name, (node != null) ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }

        internal OpcConditionVariableNode(ConditionVariableState node, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(node, parent, name, id)
        {
        }

        #endregion
        #region Properties

        ConditionVariableState IOpcContainer<ConditionVariableState>.Content
        {
            get
            {
                // Exposes the wrapped state, so container-aware code such as the adapter's read
                // unwrapping can reach it.
                return this.GetState<ConditionVariableState>();
            }
        }

        public DateTime SourceTimestamp
        {
            get
            {
                // Before apply, the cache alone answers. After apply, a non-null state timestamp
                // overwrites the cache, while a missing state or child, or a null value, leaves
                // the last cached value in place.
                if (IsApplied())
                {
                    var value = this.GetState<ConditionVariableState>()?.SourceTimestamp?.Value;
                    if (this.cachedSourceTimestamp != value)
                    {
                        if (value != null)
                        {
                            this.cachedSourceTimestamp = (DateTime)value;
                        }
                    }
                }

                return this.cachedSourceTimestamp;
            }
            set
            {
                // The state child is written only once applied and when it exists. The cache is
                // always written, so a value set before apply is kept and later copied by
                // PreserveAndCreate.
                if (IsApplied())
                {
                    var content = this.GetState<ConditionVariableState>()?.SourceTimestamp;
                    if (content != null)
                    {
                        content.Value = value;
                    }
                }

                this.cachedSourceTimestamp = value;
            }
        }

        public OpcPropertyNode<DateTime> SourceTimestampNode
        {
            get
            {
                // A wrapper is kept only while it wraps this exact child object. Otherwise it is
                // rebuilt, or set to null when the state has no SourceTimestamp child, so callers
                // must handle a null result.
                var content = this.GetState<ConditionVariableState>()?.SourceTimestamp;
                if (OpcContainerExtensions.ContentOrDefault(this.cachedSourceTimestampNode) != content)
                {
                    if (content == null)
                    {
                        this.cachedSourceTimestampNode = null;
                    }
                    else
                    {
                        this.cachedSourceTimestampNode = new OpcPropertyNode<DateTime>(content);
                    }
                }

                return this.cachedSourceTimestampNode;
            }
        }

        /// <summary>
        /// Used as the node's type definition when no other is chosen.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
        {
            get
            {
                return OpcVariableTypes.ConditionVariableId;
            }
        }

        #endregion
        #region Methods

        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Any other name falls back to the base lookup.
            if (name == (OpcName)"SourceTimestamp")
            {
                return this.SourceTimestampNode;
            }

            return base.FindChildNode(context, name);
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            // Relies on the base call having created the state. The property node gets the child's
            // browse name and a null id.
            var content = this.GetState<ConditionVariableState>().SourceTimestamp;
            if (content != null)
            {
                this.cachedSourceTimestampNode = new OpcPropertyNode<DateTime>(content, (OpcName)content.BrowseName, OpcNodeId.Null);
                // Copies the timestamp cached before creation into the new child.
                this.cachedSourceTimestampNode.Value = this.cachedSourceTimestamp;
            }
        }

        #endregion
        #region Types

        /// <summary>
        /// Untyped counterpart of the generic adapter, with the same read unwrapping and DataValue
        /// write wrapping over ConditionVariableState.
        /// </summary>
        internal sealed class ConditionVariableStateAdapter : ConditionVariableState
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
                // The base result is always returned unchanged; only the out value is rewritten.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);
                if (value != null)
                {
                    var type = value.GetType();
                    var contentType = type;
                    if (type.IsArray)
                    {
                        contentType = type.GetElementType();
                    }

                    // Found by name on the element type, so an array of wrappers is matched
                    // through its element.
                    var containerType = contentType.GetInterface("IOpcContainer`1");
                    if (containerType != null)
                    {
                        contentType = containerType.GetGenericArguments()[0];
                        if (type.IsArray)
                        {
                            var container = (Array)value;
                            // Example: a two-element wrapper array whose generic argument is
                            // ContentFilterElement becomes a ContentFilterElement[2]. A slot
                            // holding no IOpcContainer stays null.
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
                            // A value that has the generic interface but not the non-generic one
                            // is read as null.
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
                // Only for a DataValue data type: each DataValue, or any other single value but null
                // and values already wrapped, is wrapped in OpcValue before the base stores it, and
                // null array entries stay null.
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
                        // The new array keeps the input length, so every index maps to the same
                        // index.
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
