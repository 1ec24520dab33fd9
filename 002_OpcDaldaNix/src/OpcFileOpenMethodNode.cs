namespace Opc.DaldaNix
{
    using System;

    using Ua = Opc.Ua;

    /// <summary>
    /// The method node for "Open" methods of FileType objects.
    /// </summary>
    public class OpcFileOpenMethodNode : OpcMethodNode, IStateBacked<Ua.OpenMethodState>, IOpcContainer<Ua.OpenMethodState>, IOpcContainer
    {
        #region Constructors

        /// <summary>
        /// Runs once, before this type is first used, so both factories are registered before any
        /// node state is built from the address space.
        /// </summary>
        static OpcFileOpenMethodNode()
        {
            // Maps the stack's own method state type to this node's state subclass, so states
            // created for this type are always the nested subclass.
            OpcNode.RegisterFactory<Ua.OpenMethodState>(delegate
            {
                // Factory-made states start with no parent; the parent is attached later by
                // whoever places the state in the address space.
                return new OpenParentState(null);
            });
            // The subclass gets its own factory as well, so a lookup by either the stack type or
            // the subclass resolves to the same kind of state.
            OpcNode.RegisterFactory<OpenParentState>(delegate
            {
                // Builds the same parent-less subclass as the stack-type factory above, so both
                // keys give identical results.
                return new OpenParentState(null);
            });
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
        /// </summary>
        /// <param name="callback">
        /// The <see cref="FileOpenCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(FileOpenCallback callback)
            : this(new OpcName("Open").SetFlagOne(), callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
        /// </summary>
        /// <param name="callback">
        /// The <see cref="FileOpenExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(FileOpenExCallback callback)
            : this(new OpcName("Open").SetFlagOne(), callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileOpenCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(OpcName name, FileOpenCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileOpenExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(OpcName name, FileOpenExCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileOpenCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(OpcName name, OpcNodeId id, FileOpenCallback callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileOpenExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(OpcName name, OpcNodeId id, FileOpenExCallback callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileOpenCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(IOpcNode parent, OpcName name, FileOpenCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileOpenExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(IOpcNode parent, OpcName name, FileOpenExCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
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
        /// The <see cref="FileOpenCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, FileOpenCallback callback)
            : this(new OpenParentState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileOpenMethodNode" />.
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
        /// The <see cref="FileOpenExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileOpenMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, FileOpenExCallback callback)
            : this(new OpenParentState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Wraps an existing stack state. The name comes from its BrowseName; a null state yields a
        /// null name instead of throwing here.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, FileOpenCallback callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        /// <summary>
        /// Same as the overload above, but for a handler that also receives the call context.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, FileOpenExCallback callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        /// <summary>
        /// The node id is taken from the state's NodeId, so the wrapper and the stack state share
        /// one identity. A null state yields a null id.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, OpcName name, FileOpenCallback callback)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Context-aware variant of the NodeId-derived overload above.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, OpcName name, FileOpenExCallback callback)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// The parent is looked up from the state itself rather than passed in, so it matches where
        /// the state already sits.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, OpcName name, OpcNodeId id, FileOpenCallback callback)
            : this(state, NodeStateBinder.GetParentNode(state), name, id, callback)
        { }

        /// <summary>
        /// Context-aware variant of the overload that looks up the parent from the state.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, OpcName name, OpcNodeId id, FileOpenExCallback callback)
            : this(state, NodeStateBinder.GetParentNode(state), name, id, callback)
        { }

        /// <summary>
        /// Used when the caller already knows the parent; only the id is still derived from the
        /// state.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, IOpcNode parent, OpcName name, FileOpenCallback callback)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Context-aware variant of the overload that takes an explicit parent.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, IOpcNode parent, OpcName name, FileOpenExCallback callback)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Every internal path ends here. The state, parent, name, id and handler all reach the
        /// base together, so the base sees one consistent set.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, FileOpenCallback callback)
            : base(state, parent, name, id, callback)
        { }

        /// <summary>
        /// Final internal overload for context-aware handlers. It hands the same five values to the
        /// base as the overload above.
        /// </summary>
        internal OpcFileOpenMethodNode(Ua.OpenMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, FileOpenExCallback callback)
            : base(state, parent, name, id, callback)
        { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the default node id of the type definition node.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => Ua.MethodIds.FileType_Open;

        /// <summary>
        /// Exposes the backing state typed as the stack's Open state, so generic container code can
        /// reach it without a cast.
        /// </summary>
        Ua.OpenMethodState IOpcContainer<Ua.OpenMethodState>.Content
            => this.GetState<Ua.OpenMethodState>();

        #endregion Properties

        #region Nested Types

        /// <summary>
        /// Sealed subclass whose only role is to build the stack state from an IOpcNode parent,
        /// which the stack's own constructor cannot accept.
        /// </summary>
        internal sealed class OpenParentState : Ua.OpenMethodState
        {
            /// <summary>
            /// Converts the wrapper parent into its stack node state before the base constructor
            /// runs, because the base needs the stack-level parent.
            /// </summary>
            public OpenParentState(IOpcNode parent)
                : base(NodeStateBinder.ToNodeState(parent))
            { }
        }

        /// <summary>
        /// Represents the method used to handle calls of an "Open" method.
        /// </summary>
        /// <param name="mode">
        /// The file mode value used to open the file.
        /// </param>
        /// <returns>The file handle associated with the file.</returns>
        [CLSCompliant(false)]
        [return: OpcArgument("FileHandle", Description = "The file handle associated with the file.")]
        public delegate uint FileOpenCallback(
            [OpcArgument("Mode", Description = "A OpcFileMode value that determines whether the contents of existing files are retained or overwritten and how a file is accessed.")] byte mode);

        /// <summary>
        /// Represents the method used to handle calls of an "Open" method.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcMethodContext" /> of the method call.
        /// </param>
        /// <param name="mode">
        /// The file mode value used to open the file.
        /// </param>
        /// <returns>The file handle associated with the file.</returns>
        [CLSCompliant(false)]
        [return: OpcArgument("FileHandle", Description = "The file handle associated with the file.")]
        public delegate uint FileOpenExCallback(
            OpcMethodContext context,
            [OpcArgument("Mode", Description = "A OpcFileMode value that determines whether the contents of existing files are retained or overwritten and how a file is accessed.")] byte mode);

        #endregion Nested Types
    }
}
