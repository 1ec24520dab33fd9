/*
 * Models an OPC UA TwoStateDiscrete variable with a Boolean value and two text properties that
 * name its false and true states. Each node holds an SDK TwoStateDiscreteState as its content, in
 * the form of a nested subclass that converts values on read and write. State texts are cached in
 * fields: before initialization they are only stored, PreserveAndCreate then reconciles them with
 * the property nodes, and after that the getters and setters keep cache and content in step.
 * Static registration makes the node system create the nested state type for both the SDK type and
 * the subclass.
 */
using System;
using Opc.Ua;
using OpcUa = Opc.Ua.TwoStateDiscreteState;

namespace Opc.DaldaNix
{
    [OpcNodeType(VariableTypes.TwoStateDiscreteType)]
    public class OpcTwoStateDiscreteNode :
        OpcDiscreteItemNode<Boolean>,
        IOpcNodeContainer<OpcUa>
    {
        #region Instance Members

        /// <summary>
        /// Cached state text and its property wrapper; the text may be set before the node exists
        /// and is pushed into it in PreserveAndCreate.
        /// </summary>
        private OpcText falseState;
        private OpcTextPropertyNode falseStateNode;

        private OpcText trueState;
        private OpcTextPropertyNode trueStateNode;

        #endregion

        #region Static Constructors

        /// <summary>
        /// Initializes the class and registers all necessary factories.
        /// </summary>
        static OpcTwoStateDiscreteNode()
        {
            // Both factories create the nested state type with a null parent, so content created
            // for either the SDK type or the subclass gets the converting read and write behavior.
            OpcNode.RegisterFactory<OpcUa>(context => new OpcUaTwoStateDiscreteNode(null));
            OpcNode.RegisterFactory<OpcUaTwoStateDiscreteNode>(context => new OpcUaTwoStateDiscreteNode(null));
        }

        #endregion

        #region Constructors

        public OpcTwoStateDiscreteNode(OpcName name) : this(name, null) { }

        public OpcTwoStateDiscreteNode(OpcName name, object value) : this(name, null, value) { }

        public OpcTwoStateDiscreteNode(OpcName name, OpcNodeId id) : this(name, id, null) { }

        public OpcTwoStateDiscreteNode(OpcName name, OpcNodeId id, object value) : this((IOpcNode)null, name, id, value) { }

        public OpcTwoStateDiscreteNode(IOpcNode parent, OpcName name) : this(parent, name, null) { }

        public OpcTwoStateDiscreteNode(IOpcNode parent, OpcName name, object value) : this(parent, name, null, value) { }

        public OpcTwoStateDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, null) { }

        /// <summary>
        /// The public constructors all end here: a fresh nested state is created for the parent,
        /// and the given value is applied as the variable default once the base has been set up.
        /// </summary>
        public OpcTwoStateDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id, object value) : this(new OpcUaTwoStateDiscreteNode(parent), null, parent, name, id)
        {
            InitializeVariableDefaultsByValue<Object>(value);
        }

        /// <summary>
        /// Constructors taking existing content derive any missing name, id and parent from it: the
        /// browse name, the node id and its parent node.
        /// </summary>
        protected internal OpcTwoStateDiscreteNode(OpcUa content) : this(content, null, content?.BrowseName.AsFixed()) { }

        protected internal OpcTwoStateDiscreteNode(OpcUa content, OpcNodeModel model) : this(content, model, content?.BrowseName.AsFixed()) { }

        internal OpcTwoStateDiscreteNode(OpcUa content, OpcNodeModel model, OpcName name) : this(content, model, name, content?.NodeId.AsFixed()) { }

        internal OpcTwoStateDiscreteNode(OpcUa content, OpcNodeModel model, OpcName name, OpcNodeId id) : this(content, model, content.GetParentNode(), name, id) { }

        internal OpcTwoStateDiscreteNode(OpcUa content, OpcNodeModel model, IOpcNode parent, OpcName name) : this(content, model, parent, name, content?.NodeId.AsFixed()) { }

        internal OpcTwoStateDiscreteNode(OpcUa content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id) : base(content, model, parent, name, id) { }


        protected OpcTwoStateDiscreteNode(OpcNodeModel model, OpcName name) : this(model, name, null) { }

        protected OpcTwoStateDiscreteNode(OpcNodeModel model, OpcName name, object value) : this(model, name, null, value) { }

        protected OpcTwoStateDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id) : this(model, name, id, null) { }

        protected OpcTwoStateDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id, object value) : this(model, null, name, id, value) { }

        protected OpcTwoStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name) : this(model, parent, name, null) { }

        protected OpcTwoStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, object value) : this(model, parent, name, null, value) { }

        protected OpcTwoStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id) : this(model, parent, name, id, null) { }

        /// <summary>
        /// Model-based constructors mirror the public ones and also pass the node model on to the
        /// base.
        /// </summary>
        protected OpcTwoStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, object value) : this(new OpcUaTwoStateDiscreteNode(parent), model, parent, name, id)
        {
            InitializeVariableDefaultsByValue<Object>(value);
        }

        #endregion

        #region Instance Properties

        OpcUa IOpcContainer<OpcUa>.Content => GetContent<OpcUa>();

        public OpcText FalseState
        {
            get
            {
                // Once initialized, the content's property value wins and replaces the cache when
                // it differs; before that, the cached value is returned as is.
                if (IsInitialized)
                {
                    var value = GetContent<OpcUa>()?.FalseState?.Value;

                    if (falseState.GetContent() != value)
                    {
                        falseState = value;
                    }
                }

                return falseState;
            }
            set
            {
                // The content is updated only when initialized and when the property exists; the
                // cache is set in every case so that PreserveAndCreate can apply it later.
                if (IsInitialized)
                {
                    var state = GetContent<OpcUa>()?.FalseState;

                    if (state != null)
                    {
                        state.Value = value.GetContent();
                    }
                }

                falseState = value;
            }
        }

        public OpcTextPropertyNode FalseStateNode
        {
            get
            {
                // The wrapper is rebuilt whenever the content's FalseState property is a different
                // object from the one wrapped, and is dropped when the property is gone.
                var state = GetContent<OpcUa>()?.FalseState;

                if (((IOpcContainer)falseStateNode).GetContent() != state)
                {
                    if (state == null)
                    {
                        falseStateNode = null;
                    }
                    else
                    {
                        falseStateNode = new OpcTextPropertyNode(state);
                    }
                }

                return falseStateNode;
            }
        }

        public OpcText TrueState
        {
            get
            {
                // Same caching rules as FalseState, applied to the TrueState property.
                if (IsInitialized)
                {
                    var value = GetContent<OpcUa>()?.TrueState?.Value;

                    if (trueState.GetContent() != value)
                    {
                        trueState = value;
                    }
                }

                return trueState;
            }
            set
            {
                if (IsInitialized)
                {
                    var state = GetContent<OpcUa>()?.TrueState;

                    if (state != null)
                    {
                        state.Value = value.GetContent();
                    }
                }

                trueState = value;
            }
        }

        public OpcTextPropertyNode TrueStateNode
        {
            get
            {
                // Same rebuild rule as FalseStateNode, applied to TrueState.
                var state = GetContent<OpcUa>()?.TrueState;

                if (((IOpcContainer)trueStateNode).GetContent() != state)
                {
                    if (state == null)
                    {
                        trueStateNode = null;
                    }
                    else
                    {
                        trueStateNode = new OpcTextPropertyNode(state);
                    }
                }

                return trueStateNode;
            }
        }

        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.TwoStateDiscreteId;

        #endregion

        #region Instance Methods

        /// <summary>
        /// Child lookups by the names FalseState and TrueState return the property wrappers through
        /// their getters, which refresh them from the content; other names go to the base.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == "FalseState")
            {
                return FalseStateNode;
            }

            if (name == "TrueState")
            {
                return TrueStateNode;
            }            

            return base.FindChildNode(context, name);
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // Base creation runs first so that the content and its child properties exist before
            // they are wrapped.
            base.PreserveAndCreate(context);

            var content = GetContent<OpcUa>();

            if (content.FalseState != null)
            {
                var state = content.FalseState;

                // The wrapper gets its model from ChildModel and its id from GetChildNodeId for
                // this state.
                falseStateNode = new OpcTextPropertyNode(state, ChildModel(state.BrowseName), (OpcName)state.BrowseName, GetChildNodeId(state));

                // A text set before creation overwrites the property's value; without one, the
                // cache takes the property's value.
                if (falseState == null)
                {
                    falseState = falseStateNode.Value;
                }
                else
                {
                    falseStateNode.Value = falseState;
                }
            }

            // Same reconciliation for the TrueState property.
            if (content.TrueState != null)
            {
                var state = content.TrueState;

                trueStateNode = new OpcTextPropertyNode(state, ChildModel(state.BrowseName), (OpcName)state.BrowseName, GetChildNodeId(state));

                if (trueState == null)
                {
                    trueState = trueStateNode.Value;
                }
                else
                {
                    trueStateNode.Value = trueState;
                }
            }
        }

        #endregion

        /// <summary>
        /// SDK state subclass that unwraps container values on read and wraps DataValue input on
        /// write.
        /// </summary>
        internal class OpcUaTwoStateDiscreteNode : OpcUa
        {
            #region Constructors

            public OpcUaTwoStateDiscreteNode(IOpcNode parent) : base(parent.GetNodeState())
            {
                this.EnsureAwaitingProxy<OpcUaTwoStateDiscreteNode>();
            }

            #endregion Constructors

            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref System.DateTime sourceTimestamp)
            {
                // The base read runs first; only the value it produced is converted, and its
                // status result is returned unchanged.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                if (value != null)
                {
                    var type = value.GetType();
                    var elementType = type;

                    if (type.IsArray)
                    {
                        elementType = elementType.GetElementType();
                    }

                    // The generic container interface is looked up by name on the element type;
                    // when it is found, its type argument becomes the type that values are
                    // unwrapped to.
                    var interfaceType = elementType.GetInterface("Opc.Ua.IOpcContainer`1");

                    if (interfaceType != null)
                    {
                        elementType = interfaceType.GetGenericArguments()[0];

                        if (type.IsArray)
                        {
                            var arrayValue = (System.Array)value;
                            // A new array of the content type, of the same length, is filled with
                            // each element's Content; elements that are not containers keep the
                            // array's default.
                            var resultArray = (System.Array)System.Activator.CreateInstance(elementType.MakeArrayType(), arrayValue.Length);

                            for (var i = 0; i < arrayValue.Length; i++)
                            {
                                if (arrayValue.GetValue(i) is IOpcContainer container)
                                {
                                    resultArray.SetValue(container.Content, i);
                                }
                            }

                            value = resultArray;
                        }
                        else
                        {
                            if (value is IOpcContainer container)
                            {
                                value = container.Content;
                            }
                            else
                            {
                                // A scalar whose type has the generic interface but is not an
                                // IOpcContainer is returned as null.
                                value = null;
                            }
                        }
                    }
                }

                return result;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, System.DateTime sourceTimestamp)
            {
                // Conversion applies only when the variable's data type is DataValue; values of
                // any other data type reach the base write untouched.
                if (DataType == DataTypeIds.DataValue)
                {
                    if (value is DataValue[] array)
                    {
                        // Each DataValue becomes an OpcValue at the same index and null entries
                        // stay null: two entries with the second null give an OpcValue array of
                        // length 2 with its second slot null.
                        var resultArray = new OpcValue[array.Length];

                        for (var i = 0; i < array.Length; i++)
                        {
                            var item = array[i];

                            if (item != null)
                            {
                                resultArray[i] = new OpcValue(item);
                            }
                        }

                        value = resultArray;
                    }
                    else
                    {
                        if (value is DataValue single)
                        {
                            // A single DataValue is wrapped the same way.
                            value = new OpcValue(single);
                        }
                        else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                        {
                            // Values that are not DataValue, null or already wrapped are wrapped
                            // as they are.
                            value = new OpcValue(value);
                        }
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }
        }
    }
}
