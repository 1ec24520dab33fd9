using System;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The close method node class.
    /// </summary>
    /// <requirements>
    /// <requirement feature="Defined Types">all</requirement>
    /// </requirements>
    public class OpcFileCloseMethodNode 
        : OpcMethodNode
        , IStateBacked<CloseMethodState>
        , IOpcContainer<CloseMethodState>
    {
        /// <summary>
        /// Represents the file close method callback.
        /// </summary>
        /// <param name="fileHandle">The file handle associated with the file to close.</param>
        [CLSCompliant(false)]
        public delegate void FileCloseCallback(
            [OpcArgument("FileHandle", Description = "The file handle associated with the file to close.")] uint fileHandle);

        /// <summary>
        /// Represents the file close method callback.
        /// </summary>
        /// <param name="context">A context object that contains information about the call.</param>
        /// <param name="fileHandle">The file handle associated with the file to close.</param>
        [CLSCompliant(false)]
        public delegate void FileCloseExCallback(
            OpcMethodContext context,
            [OpcArgument("FileHandle", Description = "The file handle associated with the file to close.")] uint fileHandle);

        /// <summary>
        /// Concrete subclass of CloseMethodState so factory-created states and states built by the
        /// constructors share one type that accepts an IOpcNode parent.
        /// </summary>
        internal sealed class FileCloseState : CloseMethodState
        {
            /// <summary>
            /// The factories pass a null parent here to create a detached state.
            /// </summary>
            public FileCloseState(IOpcNode parent) : base(parent.ToNodeState())
            {
            }
        }

        /// <summary>
        /// Initializes the static.
        /// </summary>
        static OpcFileCloseMethodNode()
        {
            // Requests for CloseMethodState are served with FileCloseState, keeping the runtime
            // state type uniform.
            OpcNode.RegisterFactory<CloseMethodState>(
                c => new FileCloseState(null));

            // Lets a lookup by the exact subclass type resolve as well.
            OpcNode.RegisterFactory<FileCloseState>(
                c => new FileCloseState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(FileCloseCallback callback) 
            : this(new OpcName(StringTable.Lookup(415122240)).SetFlagOne(), callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(FileCloseExCallback callback)
            : this(new OpcName(StringTable.Lookup(415122240)).SetFlagOne(), callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(OpcName name, FileCloseCallback callback)
            : this(name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(OpcName name, FileCloseExCallback callback)
            : this(name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">NodeId</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Create Nodes</requirement>
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(OpcName name, OpcNodeId id, FileCloseCallback callback)
            : this((IOpcNode)null, name, id, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">NodeId</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Create Nodes</requirement>
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(OpcName name, OpcNodeId id, FileCloseExCallback callback)
            : this((IOpcNode)null, name, id, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">Parent</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Create Nodes</requirement>
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(IOpcNode parent, OpcName name, FileCloseCallback callback)
            : this(parent, name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">Parent</requirement>
        /// <requirement feature="Specified Attributes">NodeId</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        ///  <requirement feature="Specified Attributes">DisplayName</requirement>
        ///  
        ///  <requirement feature="Supported Features">Nodeset Classes</requirement>
        ///  <requirement feature="Supported Features">Create Nodes</requirement>
        ///  <requirement feature="Supported Features">Methods</requirement>
        ///  </requirements>
        public OpcFileCloseMethodNode(IOpcNode parent, OpcName name, FileCloseExCallback callback)
            : this(parent, name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">Parent</requirement>
        /// <requirement feature="Specified Attributes">NodeId</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Create Nodes</requirement>
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(
            IOpcNode parent, 
            OpcName name, 
            OpcNodeId id, 
            FileCloseCallback callback)
            : this(
                new FileCloseState(parent),
                parent, 
                name, 
                id, 
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">Parent</requirement>
        /// <requirement feature="Specified Attributes">NodeId</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Create Nodes</requirement>
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileCloseMethodNode(
            IOpcNode parent,
            OpcName name,
            OpcNodeId id,
            FileCloseExCallback callback)
            : this(
                new FileCloseState(parent),
                parent,
                name,
                id,
                callback)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState, 
            FileCloseCallback callback)
            : this(
                nodeState,
                nodeState != null ? nodeState.BrowseName.ToOpcName() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            FileCloseExCallback callback)
            : this(
                nodeState,
                nodeState != null ? nodeState.BrowseName.ToOpcName() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            OpcName name,
            FileCloseCallback callback)
            : this(
                nodeState,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            OpcName name,
            FileCloseExCallback callback)
            : this(
                nodeState,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            OpcName name,
            OpcNodeId id,
            FileCloseCallback callback)
            : this(
                nodeState,
                nodeState.GetParentNode(),
                name,
                id,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            OpcName name,
            OpcNodeId id,
            FileCloseExCallback callback)
            : this(
                nodeState,
                nodeState.GetParentNode(),
                name,
                id,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            IOpcNode parent,
            OpcName name, 
            FileCloseCallback callback)
            : this(
                nodeState,
                parent,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            IOpcNode parent,
            OpcName name, 
            FileCloseExCallback callback)
            : this(
                nodeState,
                parent,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null,
                callback)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            IOpcNode parent,
            OpcName name,
            OpcNodeId id, 
            FileCloseCallback callback)
            : base(
                nodeState,
                parent,
                name,
                id,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileCloseMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileCloseMethodNode(
            CloseMethodState nodeState,
            IOpcNode parent,
            OpcName name,
            OpcNodeId id,
            FileCloseExCallback callback)
            : base(
                nodeState,
                parent,
                name,
                id,
                callback)
        {
        }
        
        /// <summary>
        /// Explicit implementation that exposes the typed CloseMethodState without a public member.
        /// </summary>
        CloseMethodState IOpcContainer<CloseMethodState>.Content
        {
            get { return this.GetState<CloseMethodState>(); }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId
            => MethodIds.FileType_Close;
    }
}
