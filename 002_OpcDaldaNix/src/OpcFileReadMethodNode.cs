namespace Opc.DaldaNix
{
    using System;

    using Ua = Opc.Ua;

    /// <summary>
    /// The method node for "Read" methods of FileType objects.
    /// </summary>
    public class OpcFileReadMethodNode : OpcMethodNode, IStateBacked<Ua.ReadMethodState>, IOpcContainer<Ua.ReadMethodState>, IOpcContainer
    {
        #region Constructors

        /// <summary>
        /// Runs once, before this type is first used, so both factories are registered before any
        /// Read state is built.
        /// </summary>
        static OpcFileReadMethodNode()
        {
            // Maps the stack's Read state type to the nested subclass, so states created for this
            // type are always that subclass.
            OpcNode.RegisterFactory<Ua.ReadMethodState>(delegate
            {
                // Factory-made states start with no parent; it is attached later, when the state
                // is placed under a file object.
                return new ReadParentState(null);
            });
            // Registers the subclass itself too, so a lookup by either type key resolves to the
            // same kind of state.
            OpcNode.RegisterFactory<ReadParentState>(delegate
            {
                // Builds the same parent-less subclass as the stack-type factory, keeping both
                // keys equivalent.
                return new ReadParentState(null);
            });
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="callback">
        /// The <see cref="FileReadCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(FileReadCallback callback)
            : this(new OpcName("Read").SetFlagOne(), callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="callback">
        /// The <see cref="FileReadExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(FileReadExCallback callback)
            : this(new OpcName("Read").SetFlagOne(), callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileReadCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(OpcName name, FileReadCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileReadExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(OpcName name, FileReadExCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileReadCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(OpcName name, OpcNodeId id, FileReadCallback callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileReadExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(OpcName name, OpcNodeId id, FileReadExCallback callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileReadCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(IOpcNode parent, OpcName name, FileReadCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileReadExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(IOpcNode parent, OpcName name, FileReadExCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileReadCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, FileReadCallback callback)
            : this(new ReadParentState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileReadMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileReadExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileReadMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, FileReadExCallback callback)
            : this(new ReadParentState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Wraps an existing stack state. The name comes from its BrowseName; a null state passes a
        /// null name on instead of throwing here.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, FileReadCallback callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        /// <summary>
        /// Same as the overload above, for a handler that also takes the call context.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, FileReadExCallback callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        /// <summary>
        /// The id is derived from the state's NodeId so the wrapper keeps the state's identity. A
        /// null state gives a null id.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, OpcName name, FileReadCallback callback)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Context-aware variant of the NodeId-derived overload above.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, OpcName name, FileReadExCallback callback)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// The parent is taken from the state, so the node reports the same parent the state
        /// already has.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, OpcName name, OpcNodeId id, FileReadCallback callback)
            : this(state, NodeStateBinder.GetParentNode(state), name, id, callback)
        { }

        /// <summary>
        /// Context-aware variant of the overload that looks up the parent from the state.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, OpcName name, OpcNodeId id, FileReadExCallback callback)
            : this(state, NodeStateBinder.GetParentNode(state), name, id, callback)
        { }

        /// <summary>
        /// Used when the parent is supplied explicitly; only the id is still read from the state.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, IOpcNode parent, OpcName name, FileReadCallback callback)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Context-aware variant of the overload that takes an explicit parent.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, IOpcNode parent, OpcName name, FileReadExCallback callback)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// All internal overloads end here. The base receives the state, parent, name, id and
        /// handler together, so they stay consistent.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, FileReadCallback callback)
            : base(state, parent, name, id, callback)
        { }

        /// <summary>
        /// Final internal overload for context-aware Read handlers.
        /// </summary>
        internal OpcFileReadMethodNode(Ua.ReadMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, FileReadExCallback callback)
            : base(state, parent, name, id, callback)
        { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the default node id of the type definition node.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => Ua.MethodIds.FileType_Read;

        /// <summary>
        /// Returns the backing state typed as the stack's Read state, so container consumers need
        /// no cast.
        /// </summary>
        Ua.ReadMethodState IOpcContainer<Ua.ReadMethodState>.Content
            => this.GetState<Ua.ReadMethodState>();

        #endregion Properties

        #region Nested Types

        /// <summary>
        /// Sealed subclass that lets the stack Read state be built from an IOpcNode parent.
        /// </summary>
        internal sealed class ReadParentState : Ua.ReadMethodState
        {
            /// <summary>
            /// The wrapper parent is converted to its stack node state first, because the stack
            /// base constructor takes only stack-level parents.
            /// </summary>
            public ReadParentState(IOpcNode parent)
                : base(NodeStateBinder.ToNodeState(parent))
            { }
        }

        /// <summary>
        /// Represents the method used to handle calls of a "Read" method.
        /// </summary>
        /// <param name="fileHandle">
        /// The file handle associated with the file to read.
        /// </param>
        /// <param name="length">
        /// The number of bytes to read.
        /// </param>
        /// <returns>An array containing the bytes read.</returns>
        [CLSCompliant(false)]
        [return: OpcArgument("Data", Description = "An array containing the bytes read.")]
        public delegate ByteString FileReadCallback(
            [OpcArgument("FileHandle", Description = "The file handle associated with the file to read.")] uint fileHandle,
            [OpcArgument("Length", Description = "The number of bytes to read.")] int length);

        /// <summary>
        /// Represents the method used to handle calls of a "Read" method.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcMethodContext" /> of the method call.
        /// </param>
        /// <param name="fileHandle">
        /// The file handle associated with the file to read.
        /// </param>
        /// <param name="length">
        /// The number of bytes to read.
        /// </param>
        /// <returns>An array containing the bytes read.</returns>
        [CLSCompliant(false)]
        [return: OpcArgument("Data", Description = "An array containing the bytes read.")]
        public delegate ByteString FileReadExCallback(
            OpcMethodContext context,
            [OpcArgument("FileHandle", Description = "The file handle associated with the file to read.")] uint fileHandle,
            [OpcArgument("Length", Description = "The number of bytes to read.")] int length);

        #endregion Nested Types
    }
}
