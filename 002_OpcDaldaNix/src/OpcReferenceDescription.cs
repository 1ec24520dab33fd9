using Opc.Ua;
using System.Diagnostics;

namespace Opc.DaldaNix {
    /// <summary>
    /// Provides a description of a node referenced by another node.
    /// </summary>
    [DebuggerDisplay("NodeId = {NodeId}, Direction = {Direction}")]
    public class OpcReferenceDescription : IOpcContainer<ReferenceDescription> {
        private ReferenceDescription reference;

        private string browsePath;

        private OpcText displayName;
        private OpcName name;
        private OpcNodeId nodeId;
        private OpcReferenceType? referenceTypeBuiltIn;
        private OpcNodeId referenceTypeId;
        private OpcNodeId typeDefinitionId;

        /// <summary>
        /// Wraps a ReferenceDescription and copies its browse name, node ID, reference type ID and
        /// type definition into fields once, when it is built. Later changes to the wrapped object
        /// do not reach those fields; DisplayName re-reads its value on every access.
        /// </summary>
        internal OpcReferenceDescription(ReferenceDescription reference) {
            // A null reference is rejected here, before any field is read from it.
            ArgumentValidator.Check(reference, StringTable.Lookup(414809105), false);

            this.reference = reference;

            // A missing browse name becomes OpcName.Null, so Name never returns a plain null for
            // that case.
            if (this.reference.BrowseName == null) {
                name = OpcName.Null;
            }
            else {
                name = new OpcName(this.reference.BrowseName);
            }

            nodeId = this.reference.NodeId;

            // The reference type ID is stored as given, so custom reference types keep their ID
            // even though no built-in type matches them.
            referenceTypeId = this.reference.ReferenceTypeId;
            // The built-in type is looked up once here, and ReferenceType returns this cached
            // value. A null or empty ID, or one that is not exactly one of the built-in IDs, gives
            // null.
            referenceTypeBuiltIn = OpcReferenceTypes.GetReferenceType(referenceTypeId);

            typeDefinitionId = this.reference.TypeDefinition;
        }

        /// <summary>
        /// Creates an empty description whose parts are set one by one, for a node that is
        /// described without being browsed.
        /// </summary>
        internal OpcReferenceDescription()
            : this(new ReferenceDescription()) {
        }

        /// <summary>
        /// Gets the <see cref="OpcNodeCategory"/> of the node.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcNodeCategory"/> value representing the category of the
        /// node.
        /// </returns>
        public OpcNodeCategory Category {
            // A direct cast of the wrapped NodeClass, so the two enums must keep matching numeric
            // values.
            get { return (OpcNodeCategory)reference.NodeClass; }
        }

        ReferenceDescription IOpcContainer<ReferenceDescription>.Content {
            get { return reference; }
        }

        object IOpcContainer.Content {
            get { return reference; }
        }

        /// <summary>
        /// Gets the <see cref="OpcReferenceDirection"/> of the reference.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcReferenceDirection"/> value representing the
        /// direction of the reference.
        /// </returns>
        public OpcReferenceDirection Direction {
            get {
                // Forward references are reported as ParentToChild and all others as
                // ChildToParent; no third value is possible.
                if (reference.IsForward) {
                    return OpcReferenceDirection.ParentToChild;
                }

                return OpcReferenceDirection.ChildToParent;
            }
        }

        /// <summary>
        /// Gets the localized human-readable description of the node.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcText"/> that contains the localized human-readable
        /// description of the node.
        /// </returns>
        public OpcText DisplayName {
            get {
                // The cached text is rebuilt only when its content differs from the wrapped
                // display name. Repeated reads then return the same OpcText instance until the
                // wrapped value changes.
                if (ContainerUnwrapper.ContentOrDefault<LocalizedText>(displayName) != reference.DisplayName) {
                    displayName = reference.DisplayName;
                }
                return displayName;
            }
            internal set { reference.DisplayName = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the node is based on the unfiltered
        /// model of the type definition.
        /// </summary>
        /// <returns>
        /// <c>true</c> if references to the node were <b>not</b> filtered
        /// against the model of the type definition; <c>false</c> otherwise.
        /// </returns>
        public bool IsUnfiltered {
            get { return reference.Unfiltered; }
        }

        /// <summary>
        /// Gets the name of the node that is used for browsing.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcName"/> that contains the name of the node.
        /// </returns>
        public OpcName Name {
            get { return name; }
        }

        /// <summary>
        /// Gets the ID of the target node of the reference.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcNodeId"/> that contains the ID of the target
        /// node.
        /// </returns>
        public OpcNodeId NodeId {
            get { return nodeId; }
            internal set {
                nodeId = value;
                reference.NodeId = (ExpandedNodeId)value;
            }
        }

        /// <summary>
        /// Gets the built-in <see cref="OpcReferenceType"/> of the reference.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcReferenceType"/> value representing the built-in
        /// type of the reference; otherwise <c>null</c> if the reference type
        /// is a custom type.
        /// </returns>
        public OpcReferenceType? ReferenceType {
            get { return referenceTypeBuiltIn; }
        }

        /// <summary>
        /// Gets the ID of the node that contains the ID of the reference type.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcNodeId"/> that contains the ID of the reference
        /// type.
        /// </returns>
        public OpcNodeId ReferenceTypeId {
            get { return referenceTypeId; }
            internal set {
                referenceTypeId = value;
                reference.ReferenceTypeId = (Opc.Ua.NodeId)value;
                referenceTypeBuiltIn = OpcReferenceTypes.GetReferenceType(referenceTypeId);
            }
        }

        /// <summary>
        /// Gets the ID of the node that represents the type of the target node.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcNodeId"/> that contains the ID of the type
        /// definition.
        /// </returns>
        public OpcNodeId TypeDefinitionId {
            get { return typeDefinitionId; }
        }

        /// <summary>
        /// Gets or sets the browse name of the node.
        /// </summary>
        internal OpcName BrowseName {
            get { return name; }
            set {
                name = value;
                reference.BrowseName = (QualifiedName)value;
            }
        }

        /// <summary>
        /// Gets or sets the path of names by which the node was reached.
        /// </summary>
        internal string BrowsePath {
            get { return browsePath; }
            set { browsePath = value; }
        }

        /// <summary>
        /// Gets or sets whether the reference leads from the parent to the node.
        /// </summary>
        internal bool IsForward {
            get { return reference.IsForward; }
            set { reference.IsForward = value; }
        }

        /// <summary>
        /// Gets or sets the category of the node.
        /// </summary>
        internal OpcNodeCategory NodeClass {
            get { return Category; }
            set { reference.NodeClass = (Opc.Ua.NodeClass)value; }
        }

        /// <summary>
        /// Gets or sets the ID of the node that represents the type of the node.
        /// </summary>
        internal OpcNodeId TypeDefinition {
            get { return typeDefinitionId; }
            set {
                typeDefinitionId = value;
                reference.TypeDefinition = (ExpandedNodeId)value;
            }
        }

        /// <summary>
        /// Builds a description for a node the caller already holds. With a null node, only the
        /// fallback ID is set and every other field keeps its default.
        /// </summary>
        internal static OpcReferenceDescription FromNode(
            INode node,
            NodeId defaultNodeId) {
            var reference = new ReferenceDescription();

            if (node == null) {
                // Without a node, the name, display name, class and type definition stay unset, so
                // Name becomes OpcName.Null.
                reference.NodeId = defaultNodeId;
            }
            else {
                reference.BrowseName = node.BrowseName;
                reference.DisplayName = node.DisplayName;
                reference.NodeClass = node.NodeClass;
                reference.NodeId = node.NodeId;
                reference.TypeDefinition = node.TypeDefinitionId;
            }

            // The reference type ID is never set on this path, so ReferenceType is expected to
            // resolve to null for these descriptions.
            return new OpcReferenceDescription(reference);
        }
    }
}
