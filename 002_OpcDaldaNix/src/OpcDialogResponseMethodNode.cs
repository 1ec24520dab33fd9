using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC method node that can be referenced through the OPC system context or accessed
    /// and managed at design-time.
    /// </summary>
    public class OpcDialogResponseMethodNode : OpcMethodNode, IStateHolder<DialogResponseMethodState>, IOpcContainer<DialogResponseMethodState>, IOpcContainer
    {
        static OpcDialogResponseMethodNode()
        {
            // Both registrations produce the parent-bound state, so a state created for either
            // type can be wrapped by this node.
            RegisterFactory<DialogResponseMethodState>(_ => new ParentBoundResponseMethodState(null));
            RegisterFactory<ParentBoundResponseMethodState>(_ => new ParentBoundResponseMethodState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// callback arguments for the method node.
        /// </summary>
        /// <param name="callback">
        ///   A callback that is executed when the method node is called by the client and to receive arguments
        ///   and return results.
        /// </param>
        public OpcDialogResponseMethodNode(DialogResponseCallback callback)
            : this(new OpcName(CommonNames.Respond).SetFlagOne(), callback) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// callback arguments for the method node.
        /// </summary>
        /// <param name="callback">
        /// A callback that is executed when the method node is called by the client, receiving the method
        /// context and the selected response.
        /// </param>
        public OpcDialogResponseMethodNode(DialogResponseExCallback callback)
            : this(new OpcName(CommonNames.Respond).SetFlagOne(), callback) { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// name, and callback arguments for the method node.
        /// </summary>
        /// <param name="name">
        /// The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="callback">
        ///   A callback that is executed when the method node is called by the client and to receive arguments
        ///   and return results.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogResponseMethodNode(OpcName name, DialogResponseCallback callback)
            : this(name, null, callback) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// name, and callback arguments for the method node.
        /// </summary>
        /// <param name="name">
        /// The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="callback">
        /// A callback that is executed when the method node is called by the client, receiving the method
        /// context and the selected response.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogResponseMethodNode(OpcName name, DialogResponseExCallback callback)
            : this(name, null, callback) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// name, and callback arguments for the method node.
        /// </summary>
        /// <param name="name">
        ///   The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="id">
        ///   The unique identifier for the node; pass <see langword="null"/> to use an automatically generated
        ///   identifier that is unique for the fully qualified node name.
        /// </param>
        /// <param name="callback">
        ///   A callback that is executed when the method node is called by the client and to receive arguments
        ///   and return results.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogResponseMethodNode(OpcName name, OpcNodeId id, DialogResponseCallback callback)
            : this((IOpcNode)null, name, id, callback) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// name, and callback arguments for the method node.
        /// </summary>
        /// <param name="name">
        /// The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node; pass <see langword="null"/> to use an automatically generated
        /// identifier that is unique for the fully qualified node name.
        /// </param>
        /// <param name="callback">
        /// A callback that is executed when the method node is called by the client, receiving the method
        /// context and the selected response.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogResponseMethodNode(OpcName name, OpcNodeId id, DialogResponseExCallback callback)
            : this((IOpcNode)null, name, id, callback) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// parent, name and callback arguments for the method node.
        /// </summary>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/> to use a standalone node that is initially not
        ///   referenced by the system context when added.
        /// </param>
        /// <param name="name">
        ///   The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="callback">
        ///   A callback that is executed when the method node is called by the client and to receive arguments
        ///   and return results.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogResponseMethodNode(IOpcNode parent, OpcName name, DialogResponseCallback callback)
            : this(parent, name, null, callback) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// parent, name and callback arguments for the method node.
        /// </summary>
        /// <param name="parent">
        /// The parent node or <see langword="null"/> to use a standalone node that is initially not
        /// referenced by the system context when added.
        /// </param>
        /// <param name="name">
        /// The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="callback">
        /// A callback that is executed when the method node is called by the client, receiving the method
        /// context and the selected response.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogResponseMethodNode(IOpcNode parent, OpcName name, DialogResponseExCallback callback)
            : this(parent, name, null, callback) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// parent, name and callback arguments for the method node.
        /// </summary>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/> to use a standalone node that is initially not
        ///   referenced by the system context when added.
        /// </param>
        /// <param name="name">
        ///   The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="id">
        ///   The unique identifier for the node; pass <see langword="null"/> to use an automatically generated
        ///   identifier that is unique for the fully qualified node name.
        /// </param>
        /// <param name="callback">
        ///   A callback that is executed when the method node is called by the client and to receive arguments
        ///   and return results.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogResponseMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, DialogResponseCallback callback)
            : this(new ParentBoundResponseMethodState(parent), parent, name, id, callback) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogResponseMethodNode"/> class with the specified
        /// parent, name and callback arguments for the method node.
        /// </summary>
        /// <param name="parent">
        /// The parent node or <see langword="null"/> to use a standalone node that is initially not
        /// referenced by the system context when added.
        /// </param>
        /// <param name="name">
        /// The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node; pass <see langword="null"/> to use an automatically generated
        /// identifier that is unique for the fully qualified node name.
        /// </param>
        /// <param name="callback">
        /// A callback that is executed when the method node is called by the client, receiving the method
        /// context and the selected response.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogResponseMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, DialogResponseExCallback callback)
            : this(new ParentBoundResponseMethodState(parent), parent, name, id, callback) { }

        /// <summary>
        /// The internal constructors wrap an existing state, taking name and id from it when they
        /// are not given.
        /// </summary>
        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, DialogResponseCallback callback)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : default(OpcName), callback) { }

        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, DialogResponseExCallback callback)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : default(OpcName), callback) { }

        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, OpcName name, DialogResponseCallback callback)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : default(OpcNodeId), callback) { }

        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, OpcName name, DialogResponseExCallback callback)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : default(OpcNodeId), callback) { }

        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, OpcName name, OpcNodeId id, DialogResponseCallback callback)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id, callback) { }

        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, OpcName name, OpcNodeId id, DialogResponseExCallback callback)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id, callback) { }

        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, IOpcNode parent, OpcName name, DialogResponseCallback callback)
            : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : default(OpcNodeId), callback) { }

        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, IOpcNode parent, OpcName name, DialogResponseExCallback callback)
            : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : default(OpcNodeId), callback) { }

        /// <summary>
        /// Each callback shape has its own constructor chain ending in the base; the base receives
        /// the delegate to invoke.
        /// </summary>
        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, IOpcNode parent, OpcName name, OpcNodeId id, DialogResponseCallback callback)
            : base(content, parent, name, id, callback) { }

        internal OpcDialogResponseMethodNode(DialogResponseMethodState content, IOpcNode parent, OpcName name, OpcNodeId id, DialogResponseExCallback callback)
            : base(content, parent, name, id, callback) { }

        /// <summary>
        /// Exposes the typed state for container unwrapping.
        /// </summary>
        DialogResponseMethodState IOpcContainer<DialogResponseMethodState>.Content => this.GetState<DialogResponseMethodState>();

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId
            => (OpcNodeId)MethodIds.DialogConditionType_Respond;

        /// <summary>
        /// A callback that is executed when the method node is called by the client and to receive arguments
        /// and return results.
        /// </summary>
        /// <param name="selectedResponse">
        ///   The index of the response option item selected.
        /// </param>
        [CLSCompliant(false)]
        public delegate void DialogResponseCallback(
            [OpcArgument("SelectedResponse", Description = "The index of the respone option item selected.")]
            int selectedResponse);

        /// <summary>
        /// A callback that is executed when the method node is called by the client, receiving the method
        /// context and the selected response.
        /// </summary>
        /// <param name="context">
        /// The context of the method call.
        /// </param>
        /// <param name="selectedResponse">
        /// The index of the response option item selected.
        /// </param>
        [CLSCompliant(false)]
        public delegate void DialogResponseExCallback(
            OpcMethodContext context,
            [OpcArgument("SelectedResponse", Description = "The index of the respone option item selected.")]
            int selectedResponse);

        /// <summary>
        /// Exists so the state can be constructed from an IOpcNode parent, converted to its
        /// NodeState.
        /// </summary>
        internal sealed class ParentBoundResponseMethodState :
            DialogResponseMethodState
        {
            public ParentBoundResponseMethodState(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent)) { }
        }
    }
}
