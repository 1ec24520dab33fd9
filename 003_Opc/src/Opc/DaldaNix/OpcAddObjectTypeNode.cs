/*
 * Describes an object type node to add, holding its ObjectTypeAttributes and a collection of child
 * instance nodes. Enum-based constructors map the super type through OpcObjectTypes.GetNodeId and
 * then record the enum in basicType. Node-id-based constructors pass the super type id to the base
 * and record -1 cast to OpcObjectType. IsAbstract reads and writes the attribute object through
 * the base accessors with the IsAbstract mask.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.ObjectTypeNode: {Name} (Id = {NodeId})")]
    public class OpcAddObjectTypeNode : OpcAddTypeNode
    {
        private Opc.Ua.ObjectTypeAttributes attr;     // The attributes of the node to be added to the server.
        /// <summary>
        /// Set by every constructor; holds the child instance nodes of the object type node.
        /// </summary>
        private readonly OpcAddNodeCollection childrenCollection;
        private readonly OpcObjectType basicType;     // The well-known super type of the object type node.

        public OpcAddObjectTypeNode(OpcName name) :
            this(name, OpcNodeId.Null)
        {
        }

        public OpcAddObjectTypeNode(OpcName name, params OpcAddInstanceNode[] children) :
            this(name, OpcNodeId.Null, children)
        {
        }

        public OpcAddObjectTypeNode(OpcName name, OpcNodeId nodeId) :
            this(OpcObjectType.BaseObjectType, name, nodeId)
        {
        }

        public OpcAddObjectTypeNode(OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) :
            this(OpcObjectType.BaseObjectType, name, nodeId, children)
        {
        }

        public OpcAddObjectTypeNode(OpcObjectType superType, OpcName name, OpcNodeId nodeId) :
            this(superType, name, nodeId, Array.Empty<OpcAddInstanceNode>())
        {
        }

        /// <summary>
        /// The chained constructor runs first and sets basicType to -1 cast to OpcObjectType, and
        /// this body then overwrites it. A superType of BaseObjectType therefore ends as a
        /// SuperType of BaseObjectType.
        /// </summary>
        public OpcAddObjectTypeNode(OpcObjectType superType, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) :
            this(OpcObjectTypes.GetNodeId(superType), name, nodeId, children) =>
            this.basicType = superType;

        public OpcAddObjectTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId) :
            this(superTypeId, name, nodeId, Array.Empty<OpcAddInstanceNode>())
        {
        }

        public OpcAddObjectTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) :
            base(OpcNodeCategory.ObjectType, superTypeId, name, nodeId)
        {
            this.basicType = unchecked((OpcObjectType)(-1));
            // GetAttributes returns attr, or creates and caches a new ObjectTypeAttributes, so
            // attr is non-null after this line.
            this.attr = (Opc.Ua.ObjectTypeAttributes)this.GetAttributes();
            // Create collection of child nodes of the object type node.
            var collection = new OpcAddNodeCollection(
                OpcNodeCategory.Object | OpcNodeCategory.Variable | OpcNodeCategory.Method);

            // children must be a non-null array. Null entries are skipped, so (a, null, b) adds
            // only a and b, and an empty array leaves the collection empty.
            for (var index = 0; index < children.Length; index++)
            {
                var child = children[index];

                if (child == null)
                    continue;

                // Add the child instance node to the collection.
                collection.Add(child);
            }

            this.childrenCollection = collection;
        }

        /// <summary>
        /// Imported nodes start with an empty child collection. basicType is not assigned here, so
        /// SuperType returns default(OpcObjectType) rather than -1.
        /// </summary>
        internal OpcAddObjectTypeNode(Opc.Ua.AddNodesItem item) : base(item)
        {
            this.childrenCollection = new OpcAddNodeCollection(
                OpcNodeCategory.Object | OpcNodeCategory.Variable | OpcNodeCategory.Method);
        }

        public OpcAddNodeCollection Children =>
            this.childrenCollection;

        public override bool IsAbstract
        {
            // The getter passes false as the fallback value, and the setter writes attr.IsAbstract
            // through the lambda under the same mask bit.
            get => this.GetAttributeValue(() => this.attr.IsAbstract, Opc.Ua.NodeAttributesMask.IsAbstract, false);
            set => this.SetAttributeValue(() => this.attr.IsAbstract = value, Opc.Ua.NodeAttributesMask.IsAbstract, value, false);
        }

        public OpcObjectType SuperType =>
            this.basicType;

        /// <summary>
        /// The override is sealed, so derived types keep this lazily created ObjectTypeAttributes
        /// as their attribute object.
        /// </summary>
        private protected sealed override Opc.Ua.NodeAttributes GetAttributes()
        {
            return this.attr ?? (this.attr = new Opc.Ua.ObjectTypeAttributes());
        }

        private protected override void SetAttributes(Opc.Ua.NodeAttributes abstractAttr)
        {
            base.SetAttributes(abstractAttr);

            // The base handling runs first, and attr is replaced only when the incoming object is
            // an ObjectTypeAttributes. Any other attribute type leaves the current attr unchanged.
            if (abstractAttr is Opc.Ua.ObjectTypeAttributes attr)
            {
                this.attr = attr;
            }
        }
    }
}
