namespace Opc.DaldaNix
{
    using System;

    using Ua = Opc.Ua;

    /// <summary>
    /// The method node for "Write" methods of FileType objects.
    /// </summary>
    public class OpcFileWriteMethodNode : OpcMethodNode, IStateBacked<Ua.WriteMethodState>, IOpcContainer<Ua.WriteMethodState>, IOpcContainer
    {
        #region Constructors

        /// <summary>
        /// Runs once, before first use of this type, so Write states can be created through the
        /// factory lookup.
        /// </summary>
        static OpcFileWriteMethodNode()
        {
            // Maps the stack's Write state type to the nested subclass, so states created for this
            // type are always that subclass.
            OpcNode.RegisterFactory<Ua.WriteMethodState>(delegate
            {
                // Factory states are created without a parent; it must be attached when the state
                // is placed under a file object.
                return new WriteParentState(null);
            });
            // Registers the subclass as a key too, so both type lookups produce the same kind of
            // state.
            OpcNode.RegisterFactory<WriteParentState>(delegate
            {
                // Builds the same parent-less subclass as the stack-type factory above.
                return new WriteParentState(null);
            });
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
        /// </summary>
        /// <param name="callback">
        /// The <see cref="FileWriteCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(FileWriteCallback callback)
            : this(new OpcName("Write").SetFlagOne(), callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
        /// </summary>
        /// <param name="callback">
        /// The <see cref="FileWriteExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(FileWriteExCallback callback)
            : this(new OpcName("Write").SetFlagOne(), callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileWriteCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(OpcName name, FileWriteCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileWriteExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(OpcName name, FileWriteExCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileWriteCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(OpcName name, OpcNodeId id, FileWriteCallback callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileWriteExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(OpcName name, OpcNodeId id, FileWriteExCallback callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileWriteCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(IOpcNode parent, OpcName name, FileWriteCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileWriteExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(IOpcNode parent, OpcName name, FileWriteExCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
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
        /// The <see cref="FileWriteCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, FileWriteCallback callback)
            : this(new WriteParentState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileWriteMethodNode" />.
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
        /// The <see cref="FileWriteExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileWriteMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, FileWriteExCallback callback)
            : this(new WriteParentState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Wraps an existing stack state. The name comes from its BrowseName; a null state passes a
        /// null name on instead of throwing here.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, FileWriteCallback callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        /// <summary>
        /// Same as the overload above, for a handler that also receives the call context.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, FileWriteExCallback callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        /// <summary>
        /// The id is taken from the state's NodeId to keep one identity for the wrapper and the
        /// state. A null state gives a null id.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, OpcName name, FileWriteCallback callback)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Context-aware variant of the NodeId-derived overload above.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, OpcName name, FileWriteExCallback callback)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// The parent comes from the state, so the wrapper reports where the state already sits.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, OpcName name, OpcNodeId id, FileWriteCallback callback)
            : this(state, NodeStateBinder.GetParentNode(state), name, id, callback)
        { }

        /// <summary>
        /// Context-aware variant of the overload that takes the parent from the state.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, OpcName name, OpcNodeId id, FileWriteExCallback callback)
            : this(state, NodeStateBinder.GetParentNode(state), name, id, callback)
        { }

        /// <summary>
        /// Used with an explicit parent; the id is still read from the state.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, IOpcNode parent, OpcName name, FileWriteCallback callback)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Context-aware variant of the overload that takes an explicit parent.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, IOpcNode parent, OpcName name, FileWriteExCallback callback)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Every internal chain ends here, passing state, parent, name, id and handler to the base
        /// together.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, FileWriteCallback callback)
            : base(state, parent, name, id, callback)
        { }

        /// <summary>
        /// Final internal overload for context-aware Write handlers.
        /// </summary>
        internal OpcFileWriteMethodNode(Ua.WriteMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, FileWriteExCallback callback)
            : base(state, parent, name, id, callback)
        { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the default node id of the type definition node.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => Ua.MethodIds.FileType_Write;

        /// <summary>
        /// Returns the backing state typed as the stack's Write state, so container code can use it
        /// without casting.
        /// </summary>
        Ua.WriteMethodState IOpcContainer<Ua.WriteMethodState>.Content
            => this.GetState<Ua.WriteMethodState>();

        #endregion Properties

        #region Nested Types

        /// <summary>
        /// Sealed subclass that lets the stack Write state be constructed from an IOpcNode parent.
        /// </summary>
        internal sealed class WriteParentState : Ua.WriteMethodState
        {
            /// <summary>
            /// The parent is converted to its stack node state first, because the stack base
            /// constructor only accepts stack-level parents.
            /// </summary>
            public WriteParentState(IOpcNode parent)
                : base(NodeStateBinder.ToNodeState(parent))
            { }
        }

        /// <summary>
        /// Represents the method used to handle calls of a "Write" method.
        /// </summary>
        /// <param name="fileHandle">
        /// The file handle associated with the file the data is to be written into.
        /// </param>
        /// <param name="data">
        /// The buffer containing the bytes to write.
        /// </param>
        [CLSCompliant(false)]
        public delegate void FileWriteCallback(
            [OpcArgument("FileHandle", Description = "The file handle associated with the file the data is to be written into.")] uint fileHandle,
            [OpcArgument("Data", Description = "The buffer containing the bytes to write.")] ByteString data);

        /// <summary>
        /// Represents the method used to handle calls of a "Write" method.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcMethodContext" /> of the method call.
        /// </param>
        /// <param name="fileHandle">
        /// The file handle associated with the file the data is to be written into.
        /// </param>
        /// <param name="data">
        /// The buffer containing the bytes to write.
        /// </param>
        [CLSCompliant(false)]
        public delegate void FileWriteExCallback(
            OpcMethodContext context,
            [OpcArgument("FileHandle", Description = "The file handle associated with the file the data is to be written into.")] uint fileHandle,
            [OpcArgument("Data", Description = "The buffer containing the bytes to write.")] ByteString data);

        #endregion Nested Types
    }
}
