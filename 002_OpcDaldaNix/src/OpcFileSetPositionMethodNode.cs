namespace Opc.DaldaNix
{
    using System;

    using Ua = Opc.Ua;

    /// <summary>
    /// The method node for "SetPosition" methods of FileType objects.
    /// </summary>
    public class OpcFileSetPositionMethodNode : OpcMethodNode, IStateBacked<Ua.SetPositionMethodState>, IOpcContainer<Ua.SetPositionMethodState>, IOpcContainer
    {
        #region Constructors

        /// <summary>
        /// Runs once, before first use of this type, so lookups for SetPosition states find a
        /// factory.
        /// </summary>
        static OpcFileSetPositionMethodNode()
        {
            // Maps the stack's SetPosition state type to the nested subclass, so states created
            // for this type are always that subclass.
            OpcNode.RegisterFactory<Ua.SetPositionMethodState>(delegate
            {
                // States from the factory carry no parent. Code that places the state in the
                // address space must attach it.
                return new SetPositionParentState(null);
            });
            // Registers the subclass key as well, so a lookup by either type yields an equivalent
            // state.
            OpcNode.RegisterFactory<SetPositionParentState>(delegate
            {
                // Builds the same parent-less subclass as the stack-type factory above, keeping
                // both keys equivalent.
                return new SetPositionParentState(null);
            });
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
        /// </summary>
        /// <param name="callback">
        /// The <see cref="FileSetPositionCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(FileSetPositionCallback callback)
            : this(new OpcName("SetPosition").SetFlagOne(), callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
        /// </summary>
        /// <param name="callback">
        /// The <see cref="FileSetPositionExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(FileSetPositionExCallback callback)
            : this(new OpcName("SetPosition").SetFlagOne(), callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileSetPositionCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(OpcName name, FileSetPositionCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileSetPositionExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(OpcName name, FileSetPositionExCallback callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileSetPositionCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(OpcName name, OpcNodeId id, FileSetPositionCallback callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId" /> that identifies the node.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileSetPositionExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(OpcName name, OpcNodeId id, FileSetPositionExCallback callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileSetPositionCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(IOpcNode parent, OpcName name, FileSetPositionCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode" /> that is the parent of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName" /> of the node and its children.
        /// </param>
        /// <param name="callback">
        /// The <see cref="FileSetPositionExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(IOpcNode parent, OpcName name, FileSetPositionExCallback callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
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
        /// The <see cref="FileSetPositionCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, FileSetPositionCallback callback)
            : this(new SetPositionParentState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcFileSetPositionMethodNode" />.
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
        /// The <see cref="FileSetPositionExCallback" /> used to handle the method call.
        /// </param>
        public OpcFileSetPositionMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, FileSetPositionExCallback callback)
            : this(new SetPositionParentState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Wraps an existing stack state. The name is read from its BrowseName; a null state passes
        /// a null name on.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, FileSetPositionCallback callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        /// <summary>
        /// Same as the overload above, for a handler that also receives the call context.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, FileSetPositionExCallback callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        /// <summary>
        /// The id is derived from the state's NodeId so both sides share one identity. A null state
        /// gives a null id.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, OpcName name, FileSetPositionCallback callback)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Context-aware variant of the NodeId-derived overload above.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, OpcName name, FileSetPositionExCallback callback)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// The parent is resolved from the state, so the wrapper matches the state's existing place
        /// in the tree.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, OpcName name, OpcNodeId id, FileSetPositionCallback callback)
            : this(state, NodeStateBinder.GetParentNode(state), name, id, callback)
        { }

        /// <summary>
        /// Context-aware variant of the overload that resolves the parent from the state.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, OpcName name, OpcNodeId id, FileSetPositionExCallback callback)
            : this(state, NodeStateBinder.GetParentNode(state), name, id, callback)
        { }

        /// <summary>
        /// Used when the caller supplies the parent; the id still comes from the state.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, IOpcNode parent, OpcName name, FileSetPositionCallback callback)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// Context-aware variant of the overload that takes an explicit parent.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, IOpcNode parent, OpcName name, FileSetPositionExCallback callback)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        /// <summary>
        /// End of every internal chain. The base receives all five values at once, so name, id and
        /// parent are never set apart from the state.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, FileSetPositionCallback callback)
            : base(state, parent, name, id, callback)
        { }

        /// <summary>
        /// Final internal overload for context-aware SetPosition handlers.
        /// </summary>
        internal OpcFileSetPositionMethodNode(Ua.SetPositionMethodState state, IOpcNode parent, OpcName name, OpcNodeId id, FileSetPositionExCallback callback)
            : base(state, parent, name, id, callback)
        { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the default node id of the type definition node.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => Ua.MethodIds.FileType_SetPosition;

        /// <summary>
        /// Returns the backing state typed as the stack's SetPosition state, for container access
        /// without a cast.
        /// </summary>
        Ua.SetPositionMethodState IOpcContainer<Ua.SetPositionMethodState>.Content
            => this.GetState<Ua.SetPositionMethodState>();

        #endregion Properties

        #region Nested Types

        /// <summary>
        /// Sealed subclass whose only job is building the stack state from an IOpcNode parent.
        /// </summary>
        internal sealed class SetPositionParentState : Ua.SetPositionMethodState
        {
            /// <summary>
            /// Converts the wrapper parent to a stack node state before the base runs, since the
            /// stack constructor expects that type.
            /// </summary>
            public SetPositionParentState(IOpcNode parent)
                : base(NodeStateBinder.ToNodeState(parent))
            { }
        }

        /// <summary>
        /// Represents the method used to handle calls of a "SetPosition" method.
        /// </summary>
        /// <param name="fileHandle">
        /// The file handle associated with the file its position is to be updated.
        /// </param>
        /// <param name="position">
        /// The new position within the file.
        /// </param>
        [CLSCompliant(false)]
        public delegate void FileSetPositionCallback(
            [OpcArgument("FileHandle", Description = "The file handle associated with the file its position is to be updated.")] uint fileHandle,
            [OpcArgument("Position", Description = "The new position within the file.")] ulong position);

        /// <summary>
        /// Represents the method used to handle calls of a "SetPosition" method.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcMethodContext" /> of the method call.
        /// </param>
        /// <param name="fileHandle">
        /// The file handle associated with the file its position is to be updated.
        /// </param>
        /// <param name="position">
        /// The new position within the file.
        /// </param>
        [CLSCompliant(false)]
        public delegate void FileSetPositionExCallback(
            OpcMethodContext context,
            [OpcArgument("FileHandle", Description = "The file handle associated with the file its position is to be updated.")] uint fileHandle,
            [OpcArgument("Position", Description = "The new position within the file.")] ulong position);

        #endregion Nested Types
    }
}
