using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides a wrapper around the <see cref="OpcMethodNode" /> class
    ///     configured to represent an <b>OPC UA TimedShelve Method</b> node.
    /// </summary>
    public class OpcTimedShelveMethodNode : OpcMethodNode, IStateBacked<TimedShelveMethodState>, IOpcContainer<TimedShelveMethodState>, IOpcContainer
    {
        #region Static Constructor

        /// <summary>
        /// Registers factories so that when the SDK builds a TimedShelveMethodState, it gets a
        /// TimedShelveMethodStateNode whether the stack type or the nested type is asked for. The
        /// static constructor runs only when this class is first used, so the registration doesn't
        /// exist before that.
        /// </summary>
        static OpcTimedShelveMethodNode()
        {
            // Keyed by the stack type. The created node starts without a parent, and the factory
            // context is ignored.
            OpcNode.RegisterFactory<TimedShelveMethodState>(
                context => new TimedShelveMethodStateNode(null));

            // Also keyed by the nested type, so a lookup by either type yields the same subclass.
            OpcNode.RegisterFactory<OpcTimedShelveMethodNode.TimedShelveMethodStateNode>(
                context => new TimedShelveMethodStateNode(null));
        }

        #endregion Static Constructor

        #region Public Constructors

        /// <summary>
        ///    Initializes an instance of the <see cref="OpcTimedShelveMethodNode"/> class with the given <paramref name="callback"/>.
        /// </summary>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        public OpcTimedShelveMethodNode(TimedShelveCallback callback)
            : this(new OpcName("TimedShelve").SetFlagOne(), callback)
        { }

        /// <summary>
        ///    Initializes an instance of the <see cref="OpcTimedShelveMethodNode"/> class with the given <paramref name="callback"/>.
        /// </summary>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        public OpcTimedShelveMethodNode(TimedShelveExCallback callback)
            : this(new OpcName("TimedShelve").SetFlagOne(), callback)
        { }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTimedShelveMethodNode" /> class with
        ///     the given <paramref name="name" /> and <paramref name="callback"/>.
        /// </summary>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a TimedShelve Method node.">
        /// var node = new OpcTimedShelveMethodNode(
        ///     name: "TimedShelve",
        ///     callback: (duration) => { // your code here... });
        ///     </code>
        /// </example>
        public OpcTimedShelveMethodNode(OpcName name, TimedShelveCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTimedShelveMethodNode" /> class with
        ///     the given <paramref name="name" />, <paramref name="id" />, and <paramref name="callback"/>.
        /// </summary>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="id">
        ///     The unique <see cref="OpcNodeId" /> uniquely identifying the new
        ///     <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a TimedShelve Method node.">
        /// var node = new OpcTimedShelveMethodNode(
        ///     name: "TimedShelve",
        ///     id: "ns=2;i=8023",
        ///     callback: (duration) => { // your code here... });
        ///     </code>
        /// </example>
        public OpcTimedShelveMethodNode(OpcName name, OpcNodeId id, TimedShelveCallback callback)
            : this(parent: null, name, id, callback)
        { }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTimedShelveMethodNode" /> class with the given
        ///     <paramref name="parent" />, <paramref name="name" />, and <paramref name="callback"/>.
        /// </summary>
        /// <param name="parent">
        ///     The parent <see cref="IOpcNode" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a TimedShelve Method node.">
        /// var node = new OpcTimedShelveMethodNode(
        ///     parent: null,
        ///     name: "TimedShelve",
        ///     callback: (duration) => { // your code here... });
        ///     </code>
        /// </example>
        public OpcTimedShelveMethodNode(IOpcNode parent, OpcName name, TimedShelveCallback callback)
            : this(parent, name, null, callback) 
        { }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTimedShelveMethodNode" /> class with the given
        ///     <paramref name="parent" />, <paramref name="name" />, <paramref name="id" />, and <paramref name="callback"/>.
        /// </summary>
        /// <param name="parent">
        ///     The parent <see cref="IOpcNode" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="id">
        ///     The unique <see cref="OpcNodeId" /> uniquely identifying the new
        ///     <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a TimedShelve Method node.">
        /// var node = new OpcTimedShelveMethodNode(
        ///     parent: node,
        ///     name: "TimedShelve",
        ///     id: "ns=2;i=8023",
        ///     callback: (duration) => { // your code here... });
        ///     </code>
        /// </example>
        public OpcTimedShelveMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, TimedShelveCallback callback)
            : this(new OpcTimedShelveMethodNode.TimedShelveMethodStateNode(parent), parent, name, id, callback)
        { }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTimedShelveMethodNode" /> class with the given
        ///     <paramref name="name" /> and <paramref name="callback"/>.
        /// </summary>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a TimedShelve Method node.">
        /// var node = new OpcTimedShelveMethodNode(
        ///     name: "TimedShelve",
        ///     callback: (context, duration) => { // your code here... });
        ///     </code>
        /// </example>
        public OpcTimedShelveMethodNode(OpcName name, TimedShelveExCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTimedShelveMethodNode" /> class with
        ///     the given <paramref name="name" />, <paramref name="id" />, and <paramref name="callback"/>.
        /// </summary>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="id">
        ///     The unique <see cref="OpcNodeId" /> uniquely identifying the new
        ///     <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a TimedShelve Method node.">
        /// var node = new OpcTimedShelveMethodNode(
        ///     name: "TimedShelve",
        ///     id: "ns=2;i=8023",
        ///     callback: (context, duration) => { // your code here... });
        ///     </code>
        /// </example>
        public OpcTimedShelveMethodNode(OpcName name, OpcNodeId id, TimedShelveExCallback callback)
            : this(parent: null, name, id, callback)
        { }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTimedShelveMethodNode" /> class with the given
        ///     <paramref name="parent" />, <paramref name="name" />, and <paramref name="callback"/>.
        /// </summary>
        /// <param name="parent">
        ///     The parent <see cref="IOpcNode" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a TimedShelve Method node.">
        /// var node = new OpcTimedShelveMethodNode(
        ///     parent: null,
        ///     name: "TimedShelve",
        ///     callback: (context, duration) => { // your code here... });
        ///     </code>
        /// </example>
        public OpcTimedShelveMethodNode(IOpcNode parent, OpcName name, TimedShelveExCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTimedShelveMethodNode" /> class with the given
        ///     <paramref name="parent" />, <paramref name="name" />, <paramref name="id" />, and <paramref name="callback"/>.
        /// </summary>
        /// <param name="parent">
        ///     The parent <see cref="IOpcNode" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName" /> of the new <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="id">
        ///     The unique <see cref="OpcNodeId" /> uniquely identifying the new
        ///     <see cref="OpcTimedShelveMethodNode" />.
        /// </param>
        /// <param name="callback">
        ///    The TimedShelve callback function
        ///    the <see cref="OpcTimedShelveMethodNode"/>.
        /// </param>
        /// <example>
        ///     <code title="Example" description="The following example creates a TimedShelve Method node.">
        /// var node = new OpcTimedShelveMethodNode(
        ///     parent: node,
        ///     name: "TimedShelve",
        ///     id: "ns=2;i=8023",
        ///     callback: (context, duration) => { // your code here... });
        ///     </code>
        /// </example>
        public OpcTimedShelveMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, TimedShelveExCallback callback)
            : this(new OpcTimedShelveMethodNode.TimedShelveMethodStateNode(parent), parent, name, id, callback)
        { }

        #endregion Public Constructors

        #region Internal Constructors

        /// <summary>
        /// The name falls back to the state's browse name. A null state gives a null name here
        /// instead of throwing.
        /// </summary>
        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, TimedShelveCallback callback)
            : this(state, state != null ? state.BrowseName.ToOpcName() : null, callback)
        { }

        /// <summary>
        /// Same fallback as the overload above, for the callback that also takes the method
        /// context.
        /// </summary>
        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, TimedShelveExCallback callback)
            : this(state, state != null ? state.BrowseName.ToOpcName() : null, callback)
        { }

        /// <summary>
        /// The ID falls back to the state's node ID, or null when the state is null.
        /// </summary>
        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, OpcName name, TimedShelveCallback callback)
            : this(state, name, state != null ? state.NodeId.ToOpcNodeId() : null, callback)
        { }

        /// <summary>
        /// Same ID fallback as the overload above, for the context callback.
        /// </summary>
        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, OpcName name, TimedShelveExCallback callback)
            : this(state, name, state != null ? state.NodeId.ToOpcNodeId() : null, callback)
        { }

        /// <summary>
        /// The parent is taken from the state instead of being passed in.
        /// </summary>
        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, OpcName name, OpcNodeId id, TimedShelveCallback callback)
            : this(state, state.GetParentNode(), name, id, callback)
        { }

        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, OpcName name, OpcNodeId id, TimedShelveExCallback callback)
            : this(state, state.GetParentNode(), name, id, callback)
        { }

        /// <summary>
        /// The parent is given here, so only the ID is derived from the state, or left null without
        /// one.
        /// </summary>
        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, IOpcNode parent, OpcName name, TimedShelveCallback callback)
            : this(state, parent, name, state != null ? state.NodeId.ToOpcNodeId() : null, callback)
        { }

        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, IOpcNode parent, OpcName name, TimedShelveExCallback callback)
            : this(state, parent, name, state != null ? state.NodeId.ToOpcNodeId() : null, callback)
        { }

        /// <summary>
        /// The cast to Delegate lets both callback shapes reach the single base constructor. The
        /// overloads differ only in the delegate type, and the Ex shape takes OpcMethodContext as
        /// its first parameter.
        /// </summary>
        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, TimedShelveCallback callback)
           : base(state, parent, name, id, callback)
        { }

        internal OpcTimedShelveMethodNode(TimedShelveMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, TimedShelveExCallback callback)
          : base(state, parent, name, id, callback)
        { }

        #endregion Internal Constructors

        #region Implementation of IOpcContainer<out TimedShelveMethodState>

        /// <summary>
        ///     Provides access to the <b>OPC UA TimedShelve Method</b> node represented by this
        ///     <see cref="OpcTimedShelveMethodNode" />.
        /// </summary>
        /// <returns>
        ///     An object that implements <see cref="TimedShelveMethodState" /> that is the <b>OPC UA TimedShelve Method</b>
        ///     node represented by this <see cref="OpcTimedShelveMethodNode" />.
        /// </returns>
        TimedShelveMethodState IOpcContainer<TimedShelveMethodState>.Content => 
            GetState<TimedShelveMethodState>();

        #endregion Implementation of IOpcContainer<out TimedShelveMethodState>

        #region Overrides

        /// <summary>
        ///     Gets the <see cref="OpcNodeId"/> value that uniquely identifies the
        ///     <b>OPC UA Method Type Definition</b> of this <b>OPC UA Node Type</b>.    
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => (OpcNodeId)MethodIds.AlarmConditionType_ShelvingState_TimedShelve;

        #endregion Overrides

        #region Public Delegates

        /// <summary>
        ///     Represents the exposed callback that is invokes on the node instance.
        /// </summary>
        [CLSCompliant(false)]
        public delegate void TimedShelveCallback(
            [OpcArgument("Duration", Description = "The fixed time for which the alarm is to be shelved.")]
            Double duration
            );

        /// <summary>
        ///     Represents the exposed callback that is invokes on the node instance with context.
        /// </summary>
        [CLSCompliant(false)]
        public delegate void TimedShelveExCallback(
            OpcMethodContext context,
            [OpcArgument("Duration", Description = "The fixed time for which the alarm is to be shelved.")]
            Double duration);
        /// <summary>
        ///     Represents a concrete internal implementation of the state instance associated
        ///     with the method annotated by this node.
        /// </summary>
        internal sealed class TimedShelveMethodStateNode : TimedShelveMethodState
        {
            #region Public Constructors

            /// <summary>
            ///     Initializes a new instance of the <see cref="TimedShelveMethodStateNode" /> class.
            /// </summary>
            /// <param name="parent">
            ///     The parent node for this node.
            /// </param>
            public TimedShelveMethodStateNode(IOpcNode parent)
                : base(parent.ToNodeState())
            { }

            #endregion Public Constructors
        }
        #endregion Public Delegates
    }
}
