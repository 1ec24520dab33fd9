using Opc.Ua;
using System.Runtime.CompilerServices;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an organizational folder object.
    /// </summary>
    /// <category>Nodes</category>
    /// <remarks>
    /// An organizational folder is an object that can be used to organize a hierarchy
    /// of objects by adding it to the 
    /// <see cref="OpcNode.Children"/> collection of another object.
    /// This allows the creation of a tree structure for browsing the
    /// server objects. 
    /// Using this object as the 
    /// value of the <b>TypeDefinitionId</b> property makes an object that acts only
    /// as an organizational folder where none of the other mandatory or optional
    /// variable, method, and event components apply.
    /// </remarks>
    public class OpcFolderNode : OpcObjectNode, IStateBacked<FolderState>, IOpcContainer<FolderState>, IOpcContainer
    {
        #region Static Constructor

        /// <summary>
        /// The static constructor registers how a bare FolderState is created, so a folder node can
        /// be rebuilt from a context without a parent state. It runs once per process, before the
        /// first use of this type.
        /// </summary>
        static OpcFolderNode()
        {
            // The factory passes a null parent. Parent linkage is set later through the
            // constructors that take a parent or read it from the content.
            OpcNode.RegisterFactory<FolderState>((context) => new FolderState(null));
        }

        #endregion

        #region Constructors

        /// <overloads>Initializes a new instance of the object.</overloads>
        /// <summary>
        /// Initializes a new instance of the object with the specified name.
        /// </summary>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        public OpcFolderNode(OpcName name)
            : this(name, (OpcNodeId)null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name and
        /// list of children.
        /// </summary>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="children">
        /// The initial list of child nodes belonging to the new node.
        /// </param>
        public OpcFolderNode(OpcName name, params OpcInstanceNode[] children)
            : this(name, null, children)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name and
        /// identifier.
        /// </summary>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node. 
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        public OpcFolderNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name, identifier
        /// and list of children.
        /// </summary>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        /// <param name="children">
        /// The initial list of child nodes belonging to the new node.
        /// </param>
        public OpcFolderNode(OpcName name, OpcNodeId id, params OpcInstanceNode[] children)
            : this((IOpcNode)null, name, id, children)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent and
        /// name.
        /// </summary>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        public OpcFolderNode(IOpcNode parent, OpcName name)
            : this(parent, name, (OpcNodeId)null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent,
        /// name and list of children.
        /// </summary>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="children">
        /// The initial list of child nodes belonging to the new node.
        /// </param>
        public OpcFolderNode(IOpcNode parent, OpcName name, params OpcInstanceNode[] children)
            : this(parent, name, null, children)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent,
        /// name and identifier.
        /// </summary>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        public OpcFolderNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new FolderState(NodeStateBinder.ToNodeState(parent)), parent, name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent,
        /// name, identifier and list of children.
        /// </summary>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        /// <param name="children">
        /// The initial list of child nodes belonging to the new node.
        /// </param>
        public OpcFolderNode(IOpcNode parent, OpcName name, OpcNodeId id, params OpcInstanceNode[] children)
            : this(new FolderState(NodeStateBinder.ToNodeState(parent)), parent, name, id, children)
        { }

        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        internal OpcFolderNode()
            : this(new FolderState(null))
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified children.
        /// </summary>
        /// <param name="children">
        /// The list of nodes representing the new node's children.
        /// </param>
        internal OpcFolderNode(params OpcInstanceNode[] children)
            : this(new FolderState(null), children)
        { }

        /// <summary>
        /// Initializes a new instance of the object for the specified folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        internal OpcFolderNode(FolderState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified children for the
        /// given folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="children">
        /// The list of nodes representing the new node's children.
        /// </param>
        internal OpcFolderNode(FolderState content, params OpcInstanceNode[] children)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null, children)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name for the
        /// given folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        internal OpcFolderNode(FolderState content, OpcName name)
            : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name and
        /// list of children for the given folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="children">
        /// The list of nodes representing the new node's children.
        /// </param>
        internal OpcFolderNode(FolderState content, OpcName name, params OpcInstanceNode[] children)
            : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null, children)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name and
        /// identifier for the given folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        internal OpcFolderNode(FolderState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name, identifier
        /// and list of children for the given folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        /// <param name="children">
        /// The list of nodes representing the new node's children.
        /// </param>
        internal OpcFolderNode(FolderState content, OpcName name, OpcNodeId id, params OpcInstanceNode[] children)
            : this(content, NodeStateBinder.GetParentNode(content), name, id, children)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent and
        /// name for the given folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        internal OpcFolderNode(FolderState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent,
        /// name and list of children for the given server folder node.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="children">
        /// The initial list of child nodes belonging to the new node.
        /// </param>
        internal OpcFolderNode(FolderState content, IOpcNode parent, OpcName name, params OpcInstanceNode[] children)
            : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null, children)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent,
        /// name and identifier for the given folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        internal OpcFolderNode(FolderState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent,
        /// name, identifier and list of children for the given folder instance.
        /// </summary>
        /// <param name="content">
        /// The folder instance representing the server node.
        /// </param>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        /// <param name="children">
        /// The initial list of child nodes belonging to the new node.
        /// </param>
        internal OpcFolderNode(FolderState content, IOpcNode parent, OpcName name, OpcNodeId id, params OpcInstanceNode[] children)
            : base(content, parent, name, id, children)
        { }

        #endregion

        #region Public Properties 

        /// <inheritdoc />
        FolderState IOpcContainer<FolderState>.Content { get { return GetState<FolderState>(); } }

        #endregion

        #region Non-Public Members

        /// <inheritdoc />
        [SpecialName]
        internal override bool UsesDefaultReferenceType() { return true; }

        /// <inheritdoc />
        protected override OpcNodeId DefaultReferenceTypeId { get { return OpcReferenceTypes.Organizes; } }

        /// <inheritdoc />
        protected override OpcNodeId DefaultTypeDefinitionId { get { return (OpcNodeId)ObjectTypeIds.FolderType; } }

        #endregion
    }
}
