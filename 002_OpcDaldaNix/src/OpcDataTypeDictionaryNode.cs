using System;
using System.Linq;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents the node of a server`s dictionary content.
    /// <http://reference.opcfoundation.org/Core/Part5/v104/5.3.2/>
    /// </summary>
    public partial class OpcDataTypeDictionaryNode : OpcDataVariableNode<ByteString>, IOpcContainer<Opc.Ua.BaseDataVariableState<ByteString>>, IOpcContainer {
        private OpcDataTypeDictionary typeDictionary;
        private OpcUaDataTypeDictionary namespaceNode;

        /// <summary>
        /// Registers the factory once per AppDomain so the framework can create
        /// TypeDictionaryNodeState instances for this node type.
        /// </summary>
        static OpcDataTypeDictionaryNode() {
            RegisterFactory<TypeDictionaryNodeState>(context => new TypeDictionaryNodeState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="name">The qualified name of the node.</param>
        public OpcDataTypeDictionaryNode(OpcName name)
            : this(name, (OpcNodeId)null) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="value">The value of the node.</param>
        public OpcDataTypeDictionaryNode(OpcDataTypeDictionary value)
            : this(value?.Name ?? OpcName.Null, value?.NodeId ?? OpcNodeId.Null, value) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="name">The qualified name of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcDataTypeDictionaryNode(OpcName name, OpcDataTypeDictionary value)
            : this(name, null, value) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="name">The qualified name of the node.</param>
        /// <param name="id">The node id of the node.
        /// When <see langword="null"/> the node id is assigned by code
        /// when the node is added to the server`s node manager.</param>
        public OpcDataTypeDictionaryNode(OpcName name, OpcNodeId id)
            : this(name, id, OpcUaDataTypeDictionary.Empty) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="name">The qualified name of the node.</param>
        /// <param name="id">The node id of the node.
        /// When <see langword="null"/> the node id is assigned by code
        /// when the node is added to the server`s node manager.</param>
        /// <param name="value">The dictionary value of the node.</param>
        public OpcDataTypeDictionaryNode(OpcName name, OpcNodeId id, OpcDataTypeDictionary value)
            : this(null, name, id, value) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The qualified name of the node.</param>
        public OpcDataTypeDictionaryNode(IOpcNode parent, OpcName name)
            : this(parent, name, null, OpcUaDataTypeDictionary.Empty) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The qualified name of the node.</param>
        /// <param name="value">The dictionary value of the node.</param>
        public OpcDataTypeDictionaryNode(IOpcNode parent, OpcName name, OpcDataTypeDictionary value)
            : this(parent, name, null, value) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The qualified name of the node.</param>
        /// <param name="id">The node id of the node.
        /// When <see langword="null"/> the node id is assigned by code
        /// when the node is added to the server`s node manager.</param>
        public OpcDataTypeDictionaryNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, OpcUaDataTypeDictionary.Empty) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The qualified name of the node.</param>
        /// <param name="id">The node id of the node.
        /// When <see langword="null"/> the node id is assigned by code
        /// when the node is added to the server`s node manager.</param>
        /// <param name="value">The dictionary value of the node.</param>
        public OpcDataTypeDictionaryNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcDataTypeDictionary value)
            : this(new TypeDictionaryNodeState(parent), parent, name, id) {
            // Assigning through the property triggers compilation of the node value when a context
            // is already available.
            TypeDictionary = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="node">The foundation node of the node.</param>
        internal OpcDataTypeDictionaryNode(Opc.Ua.BaseDataVariableState<ByteString> node)
            : this(node, node != null ? BrowseNameConverter.ToOpcName(node.BrowseName) : null) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="node">The foundation node of the node.</param>
        /// <param name="browsePath">The browse path to the node.</param>
        internal OpcDataTypeDictionaryNode(Opc.Ua.BaseDataVariableState<ByteString> node, OpcName browsePath)
            : this(node, browsePath, node != null ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="node">The foundation node of the node.</param>
        /// <param name="browsePath">The browse path to the node.</param>
        /// <param name="id">The node id of the node.</param>
        internal OpcDataTypeDictionaryNode(Opc.Ua.BaseDataVariableState<ByteString> node, OpcName browsePath, OpcNodeId id)
            : this(node, NodeStateExtensions.GetParentNode(node), browsePath, id) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="node">The foundation node of the node.</param>
        /// <param name="parent">The parent node.</param>
        /// <param name="browsePath">The browse path to the node.</param>
        internal OpcDataTypeDictionaryNode(Opc.Ua.BaseDataVariableState<ByteString> node, IOpcNode parent, OpcName browsePath)
            : this(node, parent, browsePath, node != null ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeDictionaryNode"/> class.
        /// </summary>
        /// <param name="node">The foundation node of the node.</param>
        /// <param name="parent">The parent node.</param>
        /// <param name="browsePath">The browse path to the node.</param>
        /// <param name="id">The node id of the node.</param>
        internal OpcDataTypeDictionaryNode(Opc.Ua.BaseDataVariableState<ByteString> node, IOpcNode parent, OpcName browsePath, OpcNodeId id)
            : base(node, parent, browsePath, id) {
        }

        #region IOpcContainer<Opc.Ua.BaseDataVariableState<ByteString>> Members

        Opc.Ua.BaseDataVariableState<ByteString> IOpcContainer<Opc.Ua.BaseDataVariableState<ByteString>>.Content {
            get { return GetState<Opc.Ua.BaseDataVariableState<ByteString>>(); }
        }

        #endregion

        /// <summary>
        /// Gets or sets the dictionary provided by the namespace.
        /// </summary>
        /// <value>
        /// The dictionary provided by the namespace.
        /// </value>
        public OpcDataTypeDictionary TypeDictionary {
            get { return typeDictionary; }
            set {
                // Reference comparison: assigning the same dictionary again does not recompile the
                // value.
                if (typeDictionary != value) {
                    typeDictionary = value;
                    // ResolveContext may return null before the node is created; the value is then
                    // compiled only at a later assignment.
                    ResolveDataTypeIdFromType(ResolveContext());
                }
            }
        }

        /// <seealso cref="OpcNode.DefaultTypeDefinitionId" />
        protected override OpcNodeId DefaultTypeDefinitionId {
            get { return OpcVariableTypes.DataTypeDictionaryId; }
        }


        /// <seealso cref="OpcNode.InitializeDefaults" />
        protected override void InitializeDefaults() {
            base.InitializeDefaults();
            // Sets read-only access only on first initialisation, so access levels already set on
            // a reused node are kept.
            if (!WasInitialized()) {
                AccessLevel = OpcAccessLevel.CurrentRead;
                UserAccessLevel = OpcAccessLevel.CurrentRead;
            }
        }


        private protected override void OnCreating(OpcContext context) {
            base.OnCreating(context);

            var state = GetState<Opc.Ua.BaseDataVariableState<ByteString>>();
            // Adds an optional NamespaceUri property so clients can read the dictionary's target
            // namespace.
            var property = new Opc.Ua.PropertyState<string>(state) {
                BrowseName = (Opc.Ua.QualifiedName)OpcVariableNames.NamespaceUri,
                ModellingRuleId = Opc.Ua.ObjectIds.ModellingRule_Optional
            };
            state.AddChild(property);
            property.Create(
                OpcContainerExtensions.ContentOrDefault<Opc.Ua.ISystemContext>(context),
                property.NodeId,
                property.BrowseName,
                property.DisplayName,
                false);
            property.AccessLevel = (byte)OpcAccessLevel.CurrentRead;
            property.UserAccessLevel = (byte)OpcAccessLevel.CurrentRead;
            property.Description = new Opc.Ua.LocalizedText(String.Empty, String.Empty);
            // Prefers the dictionary's namespace, then the node's own namespace, and finally an
            // empty string.
            property.Value = typeDictionary?.Namespace?.Value ?? Namespace?.Value ?? String.Empty;

            // The iterator's result is discarded and it is never enumerated, so nothing in it runs
            // here.
            CreateChildEnumerator(context);
        }

        internal System.Collections.Generic.IEnumerable<Opc.Ua.NodeState> ResolveDataTypeIdFromType(OpcContext context) {
            if(context != null) {
                UpdateValue(context);
                // Materialised with ToArray so the child state is built immediately, after Value
                // has been updated.
                return CreateChildEnumerator(context).ToArray();
            }
            return Array.Empty<Opc.Ua.NodeState>();
        }

        private System.Collections.Generic.IEnumerable<Opc.Ua.NodeState> CreateChildEnumerator(OpcContext context) {
             
            // Value is captured when the enumerator runs, so it reflects the last compiled
            // dictionary.
            yield return new TypeDictionaryNodeState(this) {
                    NodeId = new Opc.Ua.NodeId(Opc.Ua.VariableIds.OPCBinarySchema_TypeSystem),
                    DisplayName = new Opc.Ua.LocalizedText(OpcVariableNames.OpcBinarySchemaTypeSystem),
                    Value = this.Value,
                };
        }

        private void UpdateValue(OpcContext context) {
            if (typeDictionary == null) {
                namespaceNode = null;
            } else if (typeDictionary is OpcUaDataTypeDictionary ddi) {
                namespaceNode = ddi;
            } else {
                // Dictionaries that are not binary are converted before compiling, because only
                // the binary form produces the ByteString value.
                namespaceNode = OpcUaDataTypeDictionary.Wrap(context, typeDictionary);
            }

            // A null dictionary clears Value to null.
            Value = (ByteString)namespaceNode?.Serialize(context);
        }

        internal sealed class TypeDictionaryNodeState : OpcDataVariableNode<ByteString>.ContainerVariableState<ByteString> {
            public TypeDictionaryNodeState(IOpcNode parent)
                : base(parent) {
            }
        }
    }
}
