using System;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The get position method node class.
    /// </summary>
    /// <requirements>
    /// <requirement feature="Defined Types">all</requirement>
    /// </requirements>
    public class OpcFileGetPositionMethodNode 
        : OpcMethodNode
        , IStateBacked<GetPositionMethodState>
        , IOpcContainer<GetPositionMethodState>
    {
        /// <summary>
        /// Represents the file get position method callback.
        /// </summary>
        /// <param name="fileHandle">The file handle associated with the file its position is to be queried.</param>
        /// <returns>The position within the file.</returns>
        [CLSCompliant(false)]
        [return: OpcArgument("Position", Description = "The position within the file.")]
        public delegate ulong FileGetPositionCallback(
            [OpcArgument("FileHandle", Description = "The file handle associated with the file its position is to be queried.")] uint fileHandle);

        /// <summary>
        /// Represents the file get position method callback.
        /// </summary>
        /// <param name="context">A context object that contains information about the call.</param>
        /// <param name="fileHandle">The file handle associated with the file its position is to be queried.</param>
        /// <returns>The position within the file.</returns>
        [CLSCompliant(false)]
        [return: OpcArgument("Position", Description = "The position within the file.")]
        public delegate ulong FileGetPositionExCallback(
            OpcMethodContext context, 
            [OpcArgument("FileHandle", Description = "The file handle associated with the file its position is to be queried.")] uint fileHandle);

        /// <summary>
        /// Concrete subclass of GetPositionMethodState so factory-created states and states built
        /// by the constructors share one type that accepts an IOpcNode parent.
        /// </summary>
        internal sealed class FileGetPositionState : GetPositionMethodState
        {
            /// <summary>
            /// The factories pass a null parent here to create a detached state.
            /// </summary>
            public FileGetPositionState(IOpcNode parent) : base(parent.ToNodeState())
            {
            }
        }

        /// <summary>
        /// Initializes the static.
        /// </summary>
        static OpcFileGetPositionMethodNode()
        {
            // Requests for GetPositionMethodState are served with FileGetPositionState.
            OpcNode.RegisterFactory<GetPositionMethodState>(
                c => new FileGetPositionState(null));

            // Lets a lookup by the exact subclass type resolve as well.
            OpcNode.RegisterFactory<FileGetPositionState>(
                c => new FileGetPositionState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileGetPositionMethodNode(FileGetPositionCallback callback) 
            : this(new OpcName(StringTable.Lookup(415122240)).SetFlagOne(), callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcFileGetPositionMethodNode(FileGetPositionExCallback callback)
            : this(new OpcName(StringTable.Lookup(415122240)).SetFlagOne(), callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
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
        public OpcFileGetPositionMethodNode(OpcName name, FileGetPositionCallback callback)
            : this(name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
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
        public OpcFileGetPositionMethodNode(OpcName name, FileGetPositionExCallback callback)
            : this(name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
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
        public OpcFileGetPositionMethodNode(OpcName name, OpcNodeId id, FileGetPositionCallback callback)
            : this((IOpcNode)null, name, id, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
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
        public OpcFileGetPositionMethodNode(OpcName name, OpcNodeId id, FileGetPositionExCallback callback)
            : this((IOpcNode)null, name, id, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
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
        public OpcFileGetPositionMethodNode(IOpcNode parent, OpcName name, FileGetPositionCallback callback)
            : this(parent, name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">Parent</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        ///  <requirement feature="Specified Attributes">DisplayName</requirement>
        ///  
        ///  <requirement feature="Supported Features">Nodeset Classes</requirement>
        ///  <requirement feature="Supported Features">Create Nodes</requirement>
        ///  <requirement feature="Supported Features">Methods</requirement>
        ///  </requirements>
        public OpcFileGetPositionMethodNode(IOpcNode parent, OpcName name, FileGetPositionExCallback callback)
            : this(parent, name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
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
        public OpcFileGetPositionMethodNode(
            IOpcNode parent, 
            OpcName name, 
            OpcNodeId id, 
            FileGetPositionCallback callback)
            : this(
                new FileGetPositionState(parent),
                parent, 
                name, 
                id, 
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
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
        public OpcFileGetPositionMethodNode(
            IOpcNode parent,
            OpcName name,
            OpcNodeId id,
            FileGetPositionExCallback callback)
            : this(
                new FileGetPositionState(parent),
                parent,
                name,
                id,
                callback)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState, 
            FileGetPositionCallback callback)
            : this(
                nodeState,
                nodeState != null ? nodeState.BrowseName.ToOpcName() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            FileGetPositionExCallback callback)
            : this(
                nodeState,
                nodeState != null ? nodeState.BrowseName.ToOpcName() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            OpcName name,
            FileGetPositionCallback callback)
            : this(
                nodeState,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            OpcName name,
            FileGetPositionExCallback callback)
            : this(
                nodeState,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            OpcName name,
            OpcNodeId id,
            FileGetPositionCallback callback)
            : this(
                nodeState,
                nodeState.GetParentNode(),
                name,
                id,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            OpcName name,
            OpcNodeId id,
            FileGetPositionExCallback callback)
            : this(
                nodeState,
                nodeState.GetParentNode(),
                name,
                id,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            IOpcNode parent,
            OpcName name, 
            FileGetPositionCallback callback)
            : this(
                nodeState,
                parent,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null,
                callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            IOpcNode parent,
            OpcName name, 
            FileGetPositionExCallback callback)
            : this(
                nodeState,
                parent,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null,
                callback)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            IOpcNode parent,
            OpcName name,
            OpcNodeId id, 
            FileGetPositionCallback callback)
            : base(
                nodeState,
                parent,
                name,
                id,
                callback)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileGetPositionMethodNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcFileGetPositionMethodNode(
            GetPositionMethodState nodeState,
            IOpcNode parent,
            OpcName name,
            OpcNodeId id,
            FileGetPositionExCallback callback)
            : base(
                nodeState,
                parent,
                name,
                id,
                callback)
        {
        }
        
        /// <summary>
        /// Explicit implementation that exposes the typed GetPositionMethodState through the
        /// container interface.
        /// </summary>
        GetPositionMethodState IOpcContainer<GetPositionMethodState>.Content
        {
            get { return this.GetState<GetPositionMethodState>(); }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId
            => MethodIds.FileType_GetPosition;
    }
}
