using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides a wrapper around the <see cref="OpcVariableNode" /> class
    ///     configured to represent an <b>OPC UA Transition Variable Type</b> node.
    /// </summary>
    [DebuggerDisplay("Transition = {Value}, Time = {EffectiveTransitionTime}")]
    public class OpcTransitionVariableNode : OpcTextVariableNode, IStateBacked<TransitionVariableState>, IOpcContainer<TransitionVariableState>, IOpcContainer
    {
        /// <summary>
        ///     The last transition timestamp available up to now
        ///     or the last timestamp that was set using <see cref="EffectiveTransitionTime" />.
        /// </summary>
        /// <seealso cref="EffectiveTransitionTime" />
        private DateTime effectiveTransitionTimeState;
        /// <summary>
        ///     The <see cref="OpcPropertyNode{T}" /> object that holds information about
        ///     <see cref="EffectiveTransitionTime" />.
        /// </summary>
        /// <seealso cref="EffectiveTransitionTimeNode" />
        private OpcPropertyNode<DateTime> effectiveTransitionTimeNodeState;

        /// <summary>
        /// Holds Number while the node isn't applied. PreserveAndCreate pushes it into the Number
        /// property node.
        /// </summary>
        private UInt32 numberState;
        /// <summary>
        /// Cached wrapper for the Number child. NumberNode rebuilds it when the state's child
        /// instance changes.
        /// </summary>
        private OpcPropertyNode<UInt32> numberNodeState;

        /// <summary>
        ///     The last transition timestamp available up to now
        ///     or the last timestamp that was set using <see cref="TransitionTime" />.
        /// </summary>
        /// <seealso cref="TransitionTime" />
        private DateTime transitionTimeState;
        /// <summary>
        ///     The <see cref="OpcPropertyNode{T}" /> object that holds information about
        ///     <see cref="TransitionTime" />.
        /// </summary>
        /// <seealso cref="TransitionTimeNode" />
        private OpcPropertyNode<DateTime> transitionTimeNodeState;
        /// <summary>
        /// The Id value is held as Object because the Id property has no fixed type here. It
        /// follows the same caching rules as Number.
        /// </summary>
        private Object variableIdState;
        private OpcPropertyNode variableIdNodeState;
        /// <summary>
        /// The Name value is kept as OpcName and converted to and from QualifiedName at the state
        /// boundary.
        /// </summary>
        private OpcName variableNameState;
        private OpcNamePropertyNode variableNameNodeState;
        /// <summary>
        /// Same factory registration as for the method node: both the stack type and the nested
        /// type map to a TransitionVariableStateNode with no parent.
        /// </summary>
        static OpcTransitionVariableNode()
        {
            OpcNode.RegisterFactory<TransitionVariableState>(
                context => new TransitionVariableStateNode(null));

            OpcNode.RegisterFactory<OpcTransitionVariableNode.TransitionVariableStateNode>(
                context => new TransitionVariableStateNode(null));
        }

        /// <summary>
        ///    Initializes a new instance of the <see cref="OpcTransitionVariableNode" /> class
        ///    with the given <paramref name="name" />
        /// </summary>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a Transition Variable node.">
        /// var node = new OpcTransitionVariableNode(
        ///     name: "Transition");
        ///     </code>
        /// </example>
        public OpcTransitionVariableNode(OpcName name) : this(name, (OpcNodeId)null) { }

        /// <summary>
        ///    Initializes a new instance of the <see cref="OpcTransitionVariableNode" /> class
        ///    with the given <paramref name="name" />, and <paramref name="value" />.
        /// </summary>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="value">
        ///     The value of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a Transition Variable node.">
        /// var node = new OpcTransitionVariableNode(
        ///     name: "Transition");
        ///     </code>
        /// </example>
        public OpcTransitionVariableNode(OpcName name, OpcText value) : this(name, null, value) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTransitionVariableNode" /> class
        ///     with the given <paramref name="name" /> and <paramref name="id" />.
        /// </summary>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="id">
        ///     The unique <see cref="OpcNodeId" /> uniquely identifying the new
        ///     <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a Transition Variable node.">
        /// var node = new OpcTransitionVariableNode(
        ///     name: "Transition",
        ///     id: OpcNodeId.Parse("ns=2;i=8036"));
        ///     </code>
        /// </example>
        public OpcTransitionVariableNode(OpcName name, OpcNodeId id) : this(name, id, OpcText.Null) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTransitionVariableNode" /> class
        ///     with the given <paramref name="name" />, <paramref name="id" />
        ///     and <paramref name="value" />.
        /// </summary>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="id">
        ///     The unique <see cref="OpcNodeId" /> uniquely identifying the new
        ///     <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="value">
        ///     The value of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a Transition Variable node.">
        /// var node = new OpcTransitionVariableNode(
        ///     name: "Transition",
        ///     id: OpcNodeId.Parse("ns=2;i=8036"));
        ///     </code>
        /// </example>
        public OpcTransitionVariableNode(OpcName name, OpcNodeId id, OpcText value) : this(null, name, id, value) { }

        /// <summary>
        ///    Initializes a new instance of the <see cref="OpcTransitionVariableNode" /> class
        ///    with the given <paramref name="parent" /> and <paramref name="name" />.
        /// </summary>
        /// <param name="parent">
        ///     The parent <see cref="IOpcNode" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a Transition Variable node.">
        /// var node = new OpcTransitionVariableNode(
        ///     name: "Transition",
        ///     parent: null);
        ///     </code>
        /// </example>
        public OpcTransitionVariableNode(IOpcNode parent, OpcName name) : this(parent, name, OpcText.Null) { }

        /// <summary>
        ///    Initializes a new instance of the <see cref="OpcTransitionVariableNode" /> class
        ///    with the given <paramref name="parent" /> and <paramref name="name" />, and <paramref name="value" />.
        /// </summary>
        /// <param name="parent">
        ///     The parent <see cref="IOpcNode" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="value">
        ///     The value of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a Transition Variable node.">
        /// var node = new OpcTransitionVariableNode(
        ///     name: "Transition",
        ///     parent: null);
        ///     </code>
        /// </example>
        public OpcTransitionVariableNode(IOpcNode parent, OpcName name, OpcText value) : this(parent, name, null, value) { }

        /// <summary>
        ///    Initializes a new instance of the <see cref="OpcTransitionVariableNode" /> class
        ///    with the given <paramref name="parent" />, <paramref name="name" />, and <paramref name="id" />.
        /// </summary>
        /// <param name="parent">
        ///     The parent <see cref="IOpcNode" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="id">
        ///     The unique <see cref="OpcNodeId" /> uniquely identifying the new
        ///     <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a Transition Variable node.">
        /// var node = new OpcTransitionVariableNode(
        ///     name: "Transition",
        ///     id: OpcNodeId.Parse("ns=2;i=8036"),
        ///     parent: null);
        ///     </code>
        /// </example>
        public OpcTransitionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, OpcText.Null) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTransitionVariableNode" /> class
        ///     with the given <paramref name="parent" />, <paramref name="name" />,
        ///     <paramref name="id" /> and <paramref name="value" />.
        /// </summary>
        /// <param name="parent">
        ///     The parent <see cref="IOpcNode" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="id">
        ///     The unique <see cref="OpcNodeId" /> uniquely identifying the new
        ///     <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <param name="value">
        ///     The value of the new <see cref="OpcTransitionVariableNode" />.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a Transition Variable node.">
        /// var node = new OpcTransitionVariableNode(
        ///     name: "Transition",
        ///     id: OpcNodeId.Parse("ns=2;i=8036"),
        ///     parent: null);
        ///     </code>
        /// </example>
        public OpcTransitionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcText value) : this(new OpcTransitionVariableNode.TransitionVariableStateNode(parent), parent, name, id)
        {
            this.Value = value;
        }

        /// <summary>
        /// The name and ID default to the state's browse name and node ID. A null state gives null
        /// for both.
        /// </summary>
        internal OpcTransitionVariableNode(TransitionVariableState state) : this(state, state != null ? state.BrowseName.ToOpcName() : null) { }
        internal OpcTransitionVariableNode(TransitionVariableState state, OpcName name) : this(state, name, state != null ? state.NodeId.ToOpcNodeId() : null) { }
        /// <summary>
        /// The parent is taken from the state.
        /// </summary>
        internal OpcTransitionVariableNode(TransitionVariableState state, OpcName name, OpcNodeId id) : this(state, state.GetParentNode(), name, id) { }
        internal OpcTransitionVariableNode(TransitionVariableState state, IOpcNode parent, OpcName name) : this(state, parent, name, state != null ? state.NodeId.ToOpcNodeId() : null) { }
        internal OpcTransitionVariableNode(TransitionVariableState state, IOpcNode parent, OpcName name, OpcNodeId id) : base(state, parent, name, id) { }

        /// <summary>
        ///     Provides access to the <b>OPC UA Transition Variable Type</b> node represented by this
        ///     <see cref="OpcTransitionVariableNode" />.
        /// </summary>
        /// <returns>
        ///     An object that implements <see cref="TransitionVariableState" /> that is the <b>OPC UA Transition Variable Type</b>
        ///     node represented by this <see cref="OpcTransitionVariableNode" />.
        /// </returns>
        TransitionVariableState IOpcContainer<TransitionVariableState>.Content => 
            GetState<TransitionVariableState>();

        /// <summary>
        ///     Gets or sets the Effective Transition Time value of the Transition.       
        /// </summary>
        public DateTime EffectiveTransitionTime
        {
            // When applied, reads through to the state and refreshes the cached field. Otherwise
            // returns the last cached or set value.
            get
            {
                if (IsApplied())
                {
                    DateTime? current = this.GetState<TransitionVariableState>()?.EffectiveTransitionTime?.Value;
                    // The lifted != is also true when current is null, so the HasValue check is
                    // what stops a missing child from clearing the cache. The last known time is
                    // returned instead of default.
                    if (this.effectiveTransitionTimeState != current && current.HasValue)
                        this.effectiveTransitionTimeState = current.Value;
                }

                return this.effectiveTransitionTimeState;
            }
            // Writes through only when applied and the state has this child. The field is always
            // updated, so PreserveAndCreate can carry the value over later.
            set
            {
                if (IsApplied())
                {
                    var content = this.GetState<TransitionVariableState>()?.EffectiveTransitionTime;
                    if (content != null)
                        content.Value = value;
                }

                this.effectiveTransitionTimeState = value;
            }
        }
        /// <summary>
        ///     Gets the Effective Transition Time value of the Transition variable.        
        /// </summary>
        public OpcPropertyNode<DateTime> EffectiveTransitionTimeNode
        {
            // The wrapper is rebuilt only when the state's child is a different instance from the
            // one wrapped, so repeated reads return the same object. Returns null when the state
            // lacks the child.
            get
            {
                var content = this.GetState<TransitionVariableState>()?.EffectiveTransitionTime;
                // Both sides are compared as object, so this is reference equality, not value
                // equality.
                if (effectiveTransitionTimeNodeState.ContentOrDefault() != content)
                {
                    effectiveTransitionTimeNodeState = content == null ? null : new OpcPropertyNode<DateTime>(content);
                }

                return effectiveTransitionTimeNodeState;
            }
        }
        /// <summary>
        ///     Gets or sets the Transition Time value of the Transition.       
        /// </summary>
        public DateTime TransitionTime
        {
            // Same read-through and cache rules as EffectiveTransitionTime.
            get
            {
                if (IsApplied())
                {
                    DateTime? current = this.GetState<TransitionVariableState>()?.TransitionTime?.Value;
                    if (this.transitionTimeState != current && current.HasValue)
                        this.transitionTimeState = current.Value;
                }

                return this.transitionTimeState;
            }
            // Same write-through rules as EffectiveTransitionTime; the field is always updated.
            set
            {
                if (IsApplied())
                {
                    var content = this.GetState<TransitionVariableState>()?.TransitionTime;
                    if (content != null)
                        content.Value = value;
                }

                this.transitionTimeState = value;
            }
        }
        /// <summary>
        ///     Gets the Transition Time value of the Transition variable.        
        /// </summary>
        public OpcPropertyNode<DateTime> TransitionTimeNode
        {
            // Same rebuild-on-instance-change rule as EffectiveTransitionTimeNode.
            get
            {
                var content = this.GetState<TransitionVariableState>()?.TransitionTime;
                if (transitionTimeNodeState.ContentOrDefault() != content)
                {
                    transitionTimeNodeState = content == null ? null : new OpcPropertyNode<DateTime>(content);
                }

                return transitionTimeNodeState;
            }
        }
        /// <summary>
        ///     Gets or sets the Number value of the Transition.       
        /// </summary>
        [CLSCompliant(false)]
        public UInt32 Number
        {
            // Same read-through and cache rules as the time properties, for the UInt32 Number
            // child.
            get
            {
                if (IsApplied())
                {
                    UInt32? current = this.GetState<TransitionVariableState>()?.Number?.Value;
                    if (this.numberState != current && current.HasValue)
                        this.numberState = current.Value;
                }

                return this.numberState;
            }
            set
            {
                if (IsApplied())
                {
                    var content = this.GetState<TransitionVariableState>()?.Number;
                    if (content != null)
                        content.Value = value;
                }

                this.numberState = value;
            }
        }
        /// <summary>
        ///     Gets the Number value of the Transition variable.        
        /// </summary>
        public OpcPropertyNode<UInt32> NumberNode
        {
            // Same rebuild-on-instance-change rule as the other node getters.
            get
            {
                var content = this.GetState<TransitionVariableState>()?.Number;
                if (numberNodeState.ContentOrDefault() != content)
                {
                    numberNodeState = content == null ? null : new OpcPropertyNode<UInt32>(content);
                }

                return numberNodeState;
            }
        }

        /// <summary>
        ///     Gets or sets the Variable Id value of the Transition.       
        /// </summary>
        public Object VariableId
        {
            // Unlike the value-typed properties, a null Id value from the state does overwrite the
            // cache. The comparison is by reference, so an equal value in another boxed instance
            // still replaces the cached one.
            get
            {
                if (IsApplied())
                {
                    Object current = this.GetState<TransitionVariableState>()?.Id?.Value;
                    if (this.variableIdState != current)
                        this.variableIdState = current;
                }

                return this.variableIdState;
            }
            set
            {
                if (IsApplied())
                {
                    var content = this.GetState<TransitionVariableState>()?.Id;
                    if (content != null)
                        content.Value = value;
                }

                this.variableIdState = value;
            }
        }
        /// <summary>
        ///     Gets the Variable Id value of the Transition variable.        
        /// </summary>
        public OpcPropertyNode VariableIdNode
        {
            get
            {
                var content = this.GetState<TransitionVariableState>()?.Id;
                if (variableIdNodeState.ContentOrDefault() != content)
                {
                    variableIdNodeState = content == null ? null : new OpcPropertyNode(content);
                }

                return variableIdNodeState;
            }

            // Binds the given wrapper's PropertyState into the state's Id slot, replacing it only
            // when it is a different instance. The wrapper is cached even when there is no state.
            protected set
            {
                var content = this.GetState<TransitionVariableState>();
                var current = ((IOpcContainer<PropertyState>)value).ContentOrDefault();
                if (content != null && content.Id != current)
                {
                    content.Id = current;
                }

                this.variableIdNodeState = value;
            }
        }
        /// <summary>
        ///     Gets or sets the Variable Name value of the Transition.       
        /// </summary>
        public OpcName VariableName
        {
            get
            {
                if (IsApplied())
                {
                    // The comparison is on the QualifiedName level. Any difference, including a
                    // null name in the state, is assigned through the explicit conversion.
                    QualifiedName current = this.GetState<TransitionVariableState>()?.Name?.Value;
                    if (this.variableNameState.ContentOrDefault() != current)
                        this.variableNameState = (OpcName)current;
                }

                return this.variableNameState;
            }
            set
            {
                if (IsApplied())
                {
                    // The state stores the QualifiedName inside value, not the OpcName itself.
                    var content = this.GetState<TransitionVariableState>()?.Name;
                    if (content != null)
                        content.Value = value.ContentOrDefault();
                }

                this.variableNameState = value;
            }
        }
        /// <summary>
        ///     Gets the Variable Name value of the Transition variable.        
        /// </summary>
        public OpcNamePropertyNode VariableNameNode
        {
            get
            {
                var content = this.GetState<TransitionVariableState>()?.Name;
                if (variableNameNodeState.ContentOrDefault() != content)
                {
                    variableNameNodeState = content == null ? null : new OpcNamePropertyNode(content);
                }

                return variableNameNodeState;
            }
        }

        /// <summary>
        ///     Gets the <see cref="OpcNodeId"/> value that uniquely identifies the
        ///     <b>OPC UA Variable Type Definition</b> of this <b>OPC UA Node Type</b>.    
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.TransitionVariableId;

        /// <summary>
        /// Maps the standard child browse names to the typed wrappers so lookups return the cached
        /// nodes. "Id" and "Name" are served by VariableIdNode and VariableNameNode; any other name
        /// goes to the base.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == (OpcName)"EffectiveTransitionTime")
                return this.EffectiveTransitionTimeNode;

            if (name == (OpcName)"Number")
                return this.NumberNode;

            if (name == (OpcName)"TransitionTime")
                return this.TransitionTimeNode;

            if (name == (OpcName)"Id")
                return this.VariableIdNode;

            if (name == (OpcName)"Name")
                return this.VariableNameNode;

            return base.FindChildNode(context, name);
        }
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // Base runs first, and the wrappers below bind to the state it leaves in place.
            base.PreserveAndCreate(context);

            TransitionVariableState state = GetState<TransitionVariableState>();
            var effectiveTransitionTimeProperty = state.EffectiveTransitionTime;
            if (effectiveTransitionTimeProperty != null)
            {
                // Seeded from the cached field, so a value set before the node was applied reaches
                // the state.
                effectiveTransitionTimeNodeState =
                    new OpcPropertyNode<DateTime>(
                        effectiveTransitionTimeProperty, (OpcName)effectiveTransitionTimeProperty.BrowseName, OpcNodeId.Null) { Value = effectiveTransitionTimeState };
            }
            var transitionTimeProperty = state.TransitionTime;
            if (transitionTimeProperty != null)
            {
                transitionTimeNodeState =
                    new OpcPropertyNode<DateTime>(
                        transitionTimeProperty, (OpcName)transitionTimeProperty.BrowseName, OpcNodeId.Null) { Value = transitionTimeState };
            }
            var numberProperty = state.Number;
            if (numberProperty != null)
            {
                numberNodeState =
                    new OpcPropertyNode<UInt32>(
                        numberProperty, (OpcName)numberProperty.BrowseName, OpcNodeId.Null) { Value = numberState };
            }
            var idProperty = state.Id;
            if (idProperty != null)
            {
                // Seeded with variableIdState as Object, so the value keeps whatever runtime type
                // it was given.
                variableIdNodeState = 
                    new OpcPropertyNode(
                        idProperty, (OpcName)idProperty.BrowseName, OpcNodeId.Null) { Value = variableIdState };
            }
            var nameProperty = state.Name;
            if (nameProperty != null)
            {
                // Seeded with the OpcName held so far. The wrapper handles the conversion to
                // QualifiedName.
                variableNameNodeState = 
                    new OpcNamePropertyNode(
                        nameProperty, (OpcName)nameProperty.BrowseName, OpcNodeId.Null) { Value = variableNameState };
            }
        }
        /// <summary>
        ///     Represents a concrete internal implementation of the state instance associated
        ///     with the data variable annotated by this node.
        /// </summary>
        internal sealed class TransitionVariableStateNode : TransitionVariableState
        {
            /// <summary>
            ///     Initializes a new instance of the <see cref="TransitionVariableStateNode" /> class.
            /// </summary>
            /// <param name="parent">
            ///     The parent node for this node.
            /// </param>
            public TransitionVariableStateNode(IOpcNode parent) : base(parent.ToNodeState())
            { }

            /// <summary>
            ///     Used to read and optionally transform the current value of an attribute.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <param name="indexRange">The index range.</param>
            /// <param name="dataEncoding">The data encoding.</param>
            /// <param name="value">The value read.</param>
            /// <param name="timestamp">The timestamp of the value read.</param>
            /// <returns></returns>
            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref Object value, ref DateTime timestamp)
            {
                // The base read runs first. Its status is returned unchanged whatever the
                // conversion below does.
                ServiceResult result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);
                if (value != null)
                {
                    // Values wrapped in IOpcContainer<T> are unwrapped to their content, so the
                    // stack sees its own types.
                    Type valueType = value.GetType();
                    Type elementType = valueType;
                    // For arrays the declared element type decides, so an object[] holding
                    // wrappers is left as it is.
                    if (valueType.IsArray)
                        elementType = valueType.GetElementType();

                    // The lookup is by the generic name, which matches any IOpcContainer<T> but
                    // not the non-generic IOpcContainer. A type that implements it for two type
                    // arguments makes GetInterface throw AmbiguousMatchException.
                    Type valueInterface = elementType.GetInterface(typeof(IOpcContainer<>).FullName);
                    if (valueInterface != null)
                    {
                        // T becomes the element type of the output array.
                        elementType = valueInterface.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var sourceArray = (Array)value;
                            // Example: a wrapper array of length 3 becomes a T[] of length 3, with
                            // element i taken from the content of wrapper i.
                            var targetArray = (Array)Activator.CreateInstance(elementType.MakeArrayType(), sourceArray.Length);

                            for (Int32 i = 0; i < sourceArray.Length; i++)
                            {
                                var content = sourceArray.GetValue(i) as IOpcContainer;
                                // Null elements and elements that aren't containers leave their
                                // slot at the default of T.
                                if (content != null)
                                    targetArray.SetValue(content.Content, i);
                            }

                            value = targetArray;
                        }
                        else
                        {
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            ///     Used to write and optionally transform the current value of an attribute.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <param name="indexRange">The index range.</param>
            /// <param name="value">The value to write.</param>
            /// <param name="statusCode">The quality of the value to write.</param>
            /// <param name="timestamp">The timestamp of the value to write.</param>
            /// <returns></returns>
            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, Object value, StatusCode statusCode, DateTime timestamp)
            {
                // Conversion happens only for variables typed as DataValue. Any other value passes
                // through untouched.
                if (DataType == DataTypeIds.DataValue)
                {
                    if (value is Opc.Ua.DataValue[] dataValues)
                    {
                        // Null entries stay null in the converted array, and the length is kept.
                        var convertedValues = new OpcValue[dataValues.Length];

                        for (Int32 i = 0; i < dataValues.Length; i++)
                        {
                            var dataValue = dataValues[i];
                            if (dataValue != null)
                                convertedValues[i] = new OpcValue(dataValue);
                        }

                        value = convertedValues;
                    }
                    else if (value is Opc.Ua.DataValue dataValue)
                    {
                        value = new OpcValue(dataValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Anything else, except null and values already wrapped, is wrapped in a
                        // new OpcValue.
                        value = new OpcValue(value);
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}
