using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents the description of a reference
    ///   (<see cref="T:Opc.Ua.ReferenceDescription" />) within the address space
    ///   of an <see cref="OpcClient" />.
    /// </summary>
    [DebuggerDisplay("NodeId = {NodeId}, Direction = {Direction}")]
    public class OpcReferenceDescription :
        IOpcContainer<ReferenceDescription>, IOpcContainer
    {
        /// <summary>
        /// The wrapped stack object is the single source of truth; every public property reads from
        /// it or from a value derived from it in the constructor.
        /// </summary>
        private ReferenceDescription content;

        private OpcText displayName;
        private OpcName name;

        private OpcNodeId nodeId;

        private OpcReferenceType? referenceType;
        private OpcNodeId referenceTypeId;

        private OpcNodeId typeDefinitionId;


        internal OpcReferenceDescription(ReferenceDescription content)
        {
            // The constructor rejects null content up front, so later reads of this.content never
            // need a null check.
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.content = content;

            //  QualifiedName
            this.name = this.content.BrowseName == null
                ? OpcName.Null
                : new OpcName(this.content.BrowseName);

            //  ExpandedNodeId
            this.nodeId = this.content.NodeId;

            //  NodeId
            this.referenceTypeId = this.content.ReferenceTypeId;

            // The reference type is resolved once here from the id. It stays null when the id is
            // null, empty or not one of the standard reference types listed in OpcReferenceTypes.
            this.referenceType = OpcReferenceTypes
                .GetReferenceType(this.referenceTypeId);

            //  ExpandedNodeId
            this.typeDefinitionId = this.content.TypeDefinition;
        }


        /// <summary>
        ///   Gets a value that indicates the <see cref="OpcNodeCategory" /> 
        ///   of the referenced node.
        /// </summary>
        public OpcNodeCategory Category
        {
            get
            {
                // This is a direct cast of the stack's NodeClass, so OpcNodeCategory values must
                // stay numerically aligned with it.
                return (OpcNodeCategory)this.content.NodeClass;
            }
        }


        ReferenceDescription IOpcContainer<ReferenceDescription>.Content
        {
            get
            {
                return this.content;
            }
        }

        object IOpcContainer.Content
        {
            get
            {
                return this.content;
            }
        }


        /// <summary>
        ///   Gets a value that indicates the <see cref="OpcReferenceDirection" /> 
        ///   of the reference type.
        /// </summary>
        public OpcReferenceDirection Direction
        {
            get
            {
                // IsForward maps to ParentToChild and an inverse reference maps to ChildToParent;
                // no third direction is produced.
                return this.content.IsForward
                    ? OpcReferenceDirection.ParentToChild
                    : OpcReferenceDirection.ChildToParent;
            }
        }

        /// <summary>
        ///   Returns the localized name of the referenced node within the
        ///   OPC server namespace.
        /// </summary>
        public OpcText DisplayName
        {
            get
            {
                // The cached wrapper is rebuilt only when the underlying LocalizedText changes, so
                // repeated reads reuse one OpcText as long as the content keeps the same
                // DisplayName.
                if (ContainerExtensions.GetContent<LocalizedText>(this.displayName) != this.content.DisplayName)
                {
                    this.displayName = this.content.DisplayName;
                }

                return this.displayName;
            }
        }

        /// <summary>
        ///   Gets a value indicating that the reference was processed without 
        ///   any filtering.
        /// </summary>
        public bool IsUnfiltered
        {
            get
            {
                return this.content.Unfiltered;
            }
        }

        /// <summary>
        ///   Returns the human-readable short name of the referenced node
        ///   within the OPC server namespace.
        /// </summary>
        public OpcName Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        ///   Returns the unique identifier of the referenced node
        ///   within the OPC server namespace.
        /// </summary>
        public OpcNodeId NodeId
        {
            get
            {
                return this.nodeId;
            }
        }

        /// <summary>
        ///   Gets the value descripting the <see cref="OpcReferenceType"/>. 
        /// </summary>
        public OpcReferenceType? ReferenceType
        {
            get
            {
                return this.referenceType;
            }
        }

        /// <summary>
        ///   Gets the <see cref="OpcNodeId"/> of the reference type. 
        /// </summary>
        public OpcNodeId ReferenceTypeId
        {
            get
            {
                return this.referenceTypeId;
            }
        }

        /// <summary>
        ///   Gets the <see cref="OpcNodeId"/> of the type definition of the
        ///   referenced node. 
        /// </summary>
        public OpcNodeId TypeDefinitionId
        {
            get
            {
                return this.typeDefinitionId;
            }
        }


        /// <summary>
        /// Builds a description from a local node rather than from a browse result. With a null
        /// node, the reference type id is stored as the target NodeId, and name, class and type
        /// definition stay at their defaults.
        /// </summary>
        internal static OpcReferenceDescription FromNode(
            INode node,
            NodeId referenceTypeId)
        {
            var content = new ReferenceDescription();

            if (node == null)
            {
                // The returned description's NodeId is then the reference type itself, and its
                // Name is OpcName.Null because BrowseName is unset.
                content.NodeId = referenceTypeId;
            }
            else
            {
                content.BrowseName = node.BrowseName;
                content.DisplayName = node.DisplayName;
                content.NodeClass = node.NodeClass;
                content.NodeId = node.NodeId;
                content.TypeDefinition = node.TypeDefinitionId;
            }

            return new OpcReferenceDescription(content);
        }
    }
}
