using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains all the information of an object in an OPC UA server address
    /// space that needs to be added.
    /// </summary>
    [DebuggerDisplay("Add.InstanceNode: {TypeDefinitionId} as {Name} (Id = {NodeId})")]
    public abstract class OpcAddInstanceNode : OpcAddNode
    {
        /// <summary>
        /// Holds the child nodes added after this node; they receive this node's new id as their
        /// parent once the server reports it.
        /// </summary>
        private readonly OpcAddNodeCollection children;
        private readonly OpcNodeId referenceTypeId;
        private readonly OpcNodeId typeDefinitionId;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name)
            : this(category, typeDefinitionId, name, OpcNodeId.Null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="children">
        /// The children of node to add.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, params OpcAddInstanceNode[] children)
            : this(category, typeDefinitionId, name, OpcNodeId.Null, children)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId)
            : this(category, typeDefinitionId, name, nodeId, OpcObjectTypes.ObjectsFolder)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        /// <param name="children">
        /// The children of node to add.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children)
            : this(category, typeDefinitionId, name, nodeId, OpcObjectTypes.ObjectsFolder, children)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        /// <param name="parentNodeId">
        /// The identifier of the parent node.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(category, typeDefinitionId, name, nodeId, parentNodeId, OpcReferenceType.Organizes)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        /// <param name="parentNodeId">
        /// The identifier of the parent node.
        /// </param>
        /// <param name="children">
        /// The children of node to add.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children)
            : this(category, typeDefinitionId, name, nodeId, parentNodeId, OpcReferenceType.Organizes, children)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        /// <param name="parentNodeId">
        /// The identifier of the parent node.
        /// </param>
        /// <param name="referenceType">
        /// The type of the reference from the parent node to the new node.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(category, typeDefinitionId, name, nodeId, parentNodeId, OpcReferenceTypes.GetNodeId(referenceType))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        /// <param name="parentNodeId">
        /// The identifier of the parent node.
        /// </param>
        /// <param name="referenceType">
        /// The type of the reference from the parent node to the new node.
        /// </param>
        /// <param name="children">
        /// The children of node to add.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children)
            : this(category, typeDefinitionId, name, nodeId, parentNodeId, OpcReferenceTypes.GetNodeId(referenceType), children)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        /// <param name="parentNodeId">
        /// The identifier of the parent node.
        /// </param>
        /// <param name="referenceTypeId">
        /// The identifier of the reference type from the parent node to the new
        /// node.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(category, typeDefinitionId, name, nodeId, parentNodeId, referenceTypeId, Array.Empty<OpcAddInstanceNode>())
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddInstanceNode"/>
        /// class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="typeDefinitionId">
        /// The identifier of the node type to create.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        /// <param name="parentNodeId">
        /// The identifier of the parent node.
        /// </param>
        /// <param name="referenceTypeId">
        /// The identifier of the reference type from the parent node to the new
        /// node.
        /// </param>
        /// <param name="children">
        /// The children of node to add.
        /// </param>
        protected OpcAddInstanceNode(OpcNodeCategory category, OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children)
            : base(category, name, nodeId, parentNodeId)
        {
            // The type definition and reference type identifiers must be set and must carry an
            // identifier; an instance cannot be created without either of them.
            Guard.ThrowIfNullDeep(typeDefinitionId, nameof(typeDefinitionId), false);
            Guard.ThrowIfNullDeep(referenceTypeId, nameof(referenceTypeId), false);
            // Both identifiers are checked for an empty identifier as well as for null, so a Null
            // node id passed here throws.
            DenyNullIdentifier(typeDefinitionId, nameof(typeDefinitionId));
            DenyNullIdentifier(referenceTypeId, nameof(referenceTypeId));
            this.typeDefinitionId = typeDefinitionId;
            this.referenceTypeId = referenceTypeId;
            // Children are copied into a new unrestricted collection, so later changes to the
            // passed array do not affect this node.
            var list = new OpcAddNodeCollection();
            // Null entries in the children array are skipped rather than rejected, so passing (a,
            // null, b) yields two children.
            for (Int32 i = 0; i < children.Length; i++)
            {
                var item = children[i];
                if (item != null)
                    list.Add(item);
            }
            // The collection is exposed through Children and can still be changed by callers after
            // construction.
            this.children = list;
        }

        /// <summary>
        /// Gets a collection of all children of this node.
        /// </summary>
        public OpcAddNodeCollection Children =>
            this.children;

        /// <summary>
        /// Gets the type of the reference to link this node and its parent or
        /// the default reference type if the reference type identifier is not
        /// known.
        /// </summary>
        public OpcReferenceType ReferenceType =>
            OpcReferenceTypes.GetReferenceType(this.ReferenceTypeId).GetValueOrDefault();

        /// <summary>
        /// Gets the identifier of the reference type to link this node and its
        /// parent or <see cref="Opc.DaldaNix.OpcReferenceTypeId.Organizes"/> if
        /// this node is not specifically associated with a specific reference
        /// type.
        /// </summary>
        public OpcNodeId ReferenceTypeId =>
            this.referenceTypeId;

        /// <summary>
        /// Gets the identifier of node type definition that defines the node to
        /// add.
        /// </summary>
        public OpcNodeId TypeDefinitionId =>
            this.typeDefinitionId;

        /// <summary>
        /// The reference type and type definition are added on top of the browse name, class,
        /// parent and attributes set by the base.
        /// </summary>
        internal override Opc.Ua.AddNodesItem ToServiceItem(IOpcNamespaceResolver resolver)
        {
            var value = base.ToServiceItem(resolver);
            // The reference type id is resolved against the namespace resolver, like the type
            // definition below.
            value.ReferenceTypeId = ((IOpcContainer<Opc.Ua.NodeId>)this.ReferenceTypeId.Resolve(resolver))?.Content;
            // The type definition is resolved against the namespace resolver before it is
            // converted to an expanded node id.
            value.TypeDefinition = (Opc.Ua.ExpandedNodeId)((IOpcContainer<Opc.Ua.NodeId>)this.TypeDefinitionId.Resolve(resolver))?.Content;
            return value;
        }
    }
}
