/*
 * Describes an object node to add beneath a parent node, built by chains of constructors that each
 * fill in one default. The chains end in a base constructor that receives the object category, a
 * type definition id, the name, the node id, the parent id and the reference. Constructors that
 * take an OpcObjectType turn it into a type definition id with OpcObjectTypes.GetNodeId and keep
 * the enum in the type field. Constructors that take a raw OpcNodeId store -1 cast to
 * OpcObjectType instead. OfType returns a TypeDefinition, which checks a type definition id once
 * and then creates nodes from it. ImportedObjectNode builds a node from an Opc.Ua.AddNodesItem and
 * copies that item's attributes.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.ObjectNode: {Name} (Id = {NodeId})")]
    public partial class OpcAddObjectNode : OpcAddInstanceNode
    {
        /// <summary>
        /// Every constructor sets this field. It holds the enum given to the OpcObjectType-based
        /// constructors, or -1 cast to OpcObjectType for nodes built from a type definition id,
        /// which includes every node created through TypeDefinition or the AddNodesItem import.
        /// </summary>
        private readonly OpcObjectType type;

        #region Constructors

        /// <summary>
        /// All public constructors use BaseObjectType as the type and forward to the protected enum
        /// chain. For example, new OpcAddObjectNode(name) becomes (BaseObjectType, name,
        /// OpcNodeId.Null), then gains ObjectsFolder as parent and HasComponent as reference, and
        /// then reaches the base constructor.
        /// </summary>
        public OpcAddObjectNode(OpcName name) :
            this(OpcObjectType.BaseObjectType, name)
        {
        }

        /// <summary>
        /// The params children array is passed along the chain unchanged until it reaches the
        /// matching base constructor.
        /// </summary>
        public OpcAddObjectNode(OpcName name, params OpcAddInstanceNode[] children) :
            this(OpcObjectType.BaseObjectType, name, children)
        {
        }

        public OpcAddObjectNode(OpcName name, OpcNodeId nodeId) :
            this(OpcObjectType.BaseObjectType, name, nodeId)
        {
        }

        public OpcAddObjectNode(OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) :
            this(OpcObjectType.BaseObjectType, name, nodeId, children)
        {
        }

        /// <summary>
        /// A parent given without a reference gets HasComponent, the same default that the shorter
        /// chains reach.
        /// </summary>
        public OpcAddObjectNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) :
            this(OpcObjectType.BaseObjectType, name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        public OpcAddObjectNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children) :
            this(OpcObjectType.BaseObjectType, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, children)
        {
        }

        public OpcAddObjectNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) :
            this(OpcObjectType.BaseObjectType, name, nodeId, parentNodeId, referenceType)
        {
        }

        public OpcAddObjectNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children) :
            this(OpcObjectType.BaseObjectType, name, nodeId, parentNodeId, referenceType, children)
        {
        }

        /// <summary>
        /// These overloads take the reference as a reference type node id instead of an
        /// OpcReferenceType value, and they end in a separate base constructor.
        /// </summary>
        public OpcAddObjectNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) :
            this(OpcObjectType.BaseObjectType, name, nodeId, parentNodeId, referenceTypeId)
        {
        }

        public OpcAddObjectNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children) :
            this(OpcObjectType.BaseObjectType, name, nodeId, parentNodeId, referenceTypeId, children)
        {
        }

        /// <summary>
        /// In the protected enum chain, a missing node id becomes OpcNodeId.Null, a missing parent
        /// becomes OpcObjectTypes.ObjectsFolder and a missing reference becomes HasComponent, with
        /// each step adding exactly one argument.
        /// </summary>
        protected OpcAddObjectNode(OpcObjectType type, OpcName name) :
            this(type, name, OpcNodeId.Null)
        {
        }

        protected OpcAddObjectNode(OpcObjectType type, OpcName name, params OpcAddInstanceNode[] children) :
            this(type, name, OpcNodeId.Null, children)
        {
        }

        protected OpcAddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId) :
            this(type, name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        protected OpcAddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) :
            this(type, name, nodeId, OpcObjectTypes.ObjectsFolder, children)
        {
        }

        protected OpcAddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) :
            this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        protected OpcAddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children) :
            this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, children)
        {
        }

        /// <summary>
        /// This constructor ends the enum chain. The base receives OpcNodeCategory.Object and the
        /// type definition id looked up from the enum, and only then is the enum stored, so Type
        /// reports the caller's choice, for example BaseObjectType for every public constructor.
        /// </summary>
        protected OpcAddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) :
            base(OpcNodeCategory.Object, OpcObjectTypes.GetNodeId(type), name, nodeId, parentNodeId, referenceType) =>
            this.type = type;

        protected OpcAddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children) :
            base(OpcNodeCategory.Object, OpcObjectTypes.GetNodeId(type), name, nodeId, parentNodeId, referenceType, children) =>
            this.type = type;

        protected OpcAddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) :
            base(OpcNodeCategory.Object, OpcObjectTypes.GetNodeId(type), name, nodeId, parentNodeId, referenceTypeId) =>
            this.type = type;

        protected OpcAddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children) :
            base(OpcNodeCategory.Object, OpcObjectTypes.GetNodeId(type), name, nodeId, parentNodeId, referenceTypeId, children) =>
            this.type = type;

        /// <summary>
        /// The node-id chain mirrors the enum chain step for step with the same defaults, but it
        /// takes the type definition id as given. TypeDefinition.Create reaches these protected
        /// constructors from the nested class.
        /// </summary>
        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name) :
            this(typeDefinitionId, name, OpcNodeId.Null)
        {
        }

        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, params OpcAddInstanceNode[] children) :
            this(typeDefinitionId, name, OpcNodeId.Null, children)
        {
        }

        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId) :
            this(typeDefinitionId, name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) :
            this(typeDefinitionId, name, nodeId, OpcObjectTypes.ObjectsFolder, children)
        {
        }

        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) :
            this(typeDefinitionId, name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children) :
            this(typeDefinitionId, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, children)
        {
        }

        /// <summary>
        /// No enum is known here, so type is set to -1 cast to OpcObjectType, and only the type
        /// definition id passed to the base identifies the type.
        /// </summary>
        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) :
            base(OpcNodeCategory.Object, typeDefinitionId, name, nodeId, parentNodeId, referenceType) =>
            this.type = unchecked((OpcObjectType)(-1));

        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children) :
            base(OpcNodeCategory.Object, typeDefinitionId, name, nodeId, parentNodeId, referenceType, children) =>
            this.type = unchecked((OpcObjectType)(-1));

        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) :
            base(OpcNodeCategory.Object, typeDefinitionId, name, nodeId, parentNodeId, referenceTypeId) =>
            this.type = unchecked((OpcObjectType)(-1));

        protected OpcAddObjectNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children) :
            base(OpcNodeCategory.Object, typeDefinitionId, name, nodeId, parentNodeId, referenceTypeId, children) =>
            this.type = unchecked((OpcObjectType)(-1));

        #endregion

        /// <summary>
        /// Returns the value fixed at construction. For nodes built from a type definition id this
        /// is -1 cast to OpcObjectType, so it does not name the type of those nodes.
        /// </summary>
        public OpcObjectType Type =>
            this.type;

        /// <summary>
        /// Entry point for a type given by node id. OfType(id).Create(name) checks id in the
        /// TypeDefinition constructor, then builds an object node through the protected node-id
        /// constructors with the usual defaults.
        /// </summary>
        public static TypeDefinition OfType(OpcNodeId typeDefinitionId) =>
            new TypeDefinition(typeDefinitionId);

        /// <summary>
        /// Holds one checked type definition id whose IsNull is false, so many object nodes of that
        /// type can be created without repeating the id or its check.
        /// </summary>
        public class TypeDefinition
        {
            private readonly OpcNodeId typeDefinitionId;

            internal TypeDefinition(OpcNodeId typeDefinitionId)
            {
                Guard.ThrowIfNullDeep(typeDefinitionId, nameof(typeDefinitionId), false);

                // An id whose IsNull is true, such as OpcNodeId.Null, is rejected with an
                // ArgumentException that names typeDefinitionId, and string.Format puts the id
                // into the message.
                if (typeDefinitionId.IsNull)
                {
                    var message = string.Format(
                        "The '{0}' can not be a null identifier (OpcNodeId.IsNull is equals true).",
                        typeDefinitionId);
                    throw new ArgumentException(message, nameof(typeDefinitionId));
                }

                this.typeDefinitionId = typeDefinitionId;
            }

            public OpcNodeId TypeDefinitionId =>
                this.typeDefinitionId;

            /// <summary>
            /// Each Create overload forwards to the protected node-id constructor with the same
            /// remaining arguments. Omitted values therefore get the same defaults as the public
            /// constructors: node id OpcNodeId.Null, parent ObjectsFolder and reference
            /// HasComponent.
            /// </summary>
            public OpcAddObjectNode Create(OpcName name) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name);

            public OpcAddObjectNode Create(OpcName name, params OpcAddInstanceNode[] children) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, children);

            public OpcAddObjectNode Create(OpcName name, OpcNodeId nodeId) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, nodeId);

            public OpcAddObjectNode Create(OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, nodeId, children);

            public OpcAddObjectNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, nodeId, parentNodeId);

            public OpcAddObjectNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, nodeId, parentNodeId, children);

            public OpcAddObjectNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, nodeId, parentNodeId, referenceType);

            public OpcAddObjectNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, nodeId, parentNodeId, referenceType, children);

            public OpcAddObjectNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, nodeId, parentNodeId, referenceTypeId);

            public OpcAddObjectNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children) =>
                new OpcAddObjectNode(this.TypeDefinitionId, name, nodeId, parentNodeId, referenceTypeId, children);
        }

        /// <summary>
        /// Sealed internal subclass that builds object nodes either with an explicit OpcObjectType
        /// or from a service request item. Its enum constructors pass straight into the protected
        /// enum chain of OpcAddObjectNode.
        /// </summary>
        internal sealed class ImportedObjectNode : OpcAddObjectNode
        {
            public ImportedObjectNode(OpcObjectType type, OpcName name) : base(type, name)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, params OpcAddInstanceNode[] children) : base(type, name, children)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId) : base(type, name, nodeId)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) : base(type, name, nodeId, children)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) : base(type, name, nodeId, parentNodeId)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children) : base(type, name, nodeId, parentNodeId, children)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) : base(type, name, nodeId, parentNodeId, referenceType)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children) : base(type, name, nodeId, parentNodeId, referenceType, children)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) : base(type, name, nodeId, parentNodeId, referenceTypeId)
            {
            }

            public ImportedObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children) : base(type, name, nodeId, parentNodeId, referenceTypeId, children)
            {
            }

            /// <summary>
            /// Each AddNodesItem field is converted with an explicit cast and passed into the
            /// node-id-based constructor. The type definition therefore comes from
            /// item.TypeDefinition, and Type becomes -1 cast to OpcObjectType.
            /// </summary>
            internal ImportedObjectNode(Opc.Ua.AddNodesItem item) : base((OpcNodeId)item.TypeDefinition, (OpcName)item.BrowseName, (OpcNodeId)item.RequestedNewNodeId, (OpcNodeId)item.ParentNodeId, (OpcNodeId)item.ReferenceTypeId)
            {
                // SetAttributes is called only when the item has an attribute body of a
                // NodeAttributes type. When NodeAttributes is null, or its body has another type,
                // the call is skipped.
                if (item.NodeAttributes?.Body is Opc.Ua.NodeAttributes attributes)
                {
                    this.SetAttributes(attributes);
                }
            }
        }
    }
}
