using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    using NodeAttributes = Opc.Ua.NodeAttributes;
    using NodeAttributesMask = Opc.Ua.NodeAttributesMask;

    /// <summary>
    /// Contains all the information of an entity in an OPC UA server address
    /// space that needs to be added.
    /// </summary>
    [DebuggerDisplay("Add.Node: {Category} as {Name} (Id = {NodeId})")]
    public abstract partial class OpcAddNode : OpcNodeServiceCommand
    {
        /// <summary>
        /// SpecifiedAttributes is a bit mask of which attributes are sent to the server; only
        /// attributes with their bit set are read back.
        /// </summary>
        private NodeAttributes attributes;
        private readonly OpcNodeCategory category;
        private readonly OpcName name;
        private OpcNodeId parentNodeId;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNode"/> class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        protected OpcAddNode(OpcNodeCategory category, OpcName name)
            : this(category, name, OpcNodeId.Null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNode"/> class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
        /// </param>
        /// <param name="name">
        /// The browse name of node to add.
        /// </param>
        /// <param name="nodeId">
        /// The identifier of node to add or <c>null</c> if the server should
        /// generate a new identifier.
        /// </param>
        protected OpcAddNode(OpcNodeCategory category, OpcName name, OpcNodeId nodeId)
            : this(category, name, nodeId, OpcObjectTypes.ObjectsFolder)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNode"/> class.
        /// </summary>
        /// <param name="category">
        /// The category of node to add.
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
        protected OpcAddNode(OpcNodeCategory category, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : base(nodeId)
        {
            // Name and parent are required; a parent with an empty identifier throws, while the
            // node id itself may be null.
            Guard.ThrowIfNullDeep(name, nameof(name), false);
            Guard.ThrowIfNullDeep(parentNodeId, nameof(parentNodeId), false);
            DenyNullIdentifier(parentNodeId, nameof(parentNodeId));
            this.category = category;
            this.name = name;
            // Stores the parent id; despite the name, this overload sets the parent node id.
            SetNodeId(parentNodeId);
            // Attributes must exist before DisplayName is assigned below, because the setter
            // writes into them.
            this.attributes = GetAttributes();
            // The display name defaults to the browse name text, which also marks the DisplayName
            // bit as specified.
            this.DisplayName = (OpcText)name.Value;
        }

        /// <summary>
        /// Gets the category of this node.
        /// </summary>
        public OpcNodeCategory Category =>
            this.category;

        /// <summary>
        /// Gets or sets the localized descriptive name of the node.
        /// </summary>
        public OpcText DisplayName
        {
            get { return (OpcText)GetAttributeValue<Opc.Ua.LocalizedText>(GetDisplayName, NodeAttributesMask.DisplayName, null); }
            // Setting null clears the DisplayName bit instead of storing a null value.
            set { SetAttributeValue(() => this.attributes.DisplayName = (Opc.Ua.LocalizedText)value, NodeAttributesMask.DisplayName, value, null); }
        }

        /// <summary>
        /// Gets or sets the localized description of the node.
        /// </summary>
        public OpcText Description
        {
            get { return (OpcText)GetAttributeValue<Opc.Ua.LocalizedText>(GetDescription, NodeAttributesMask.Description, null); }
            set { SetAttributeValue(() => this.attributes.Description = (Opc.Ua.LocalizedText)value, NodeAttributesMask.Description, value, null); }
        }

        /// <summary>
        /// Gets or sets a flag that indicates whether the attributes of the
        /// node can be written or not.
        /// </summary>
        public OpcAttributeWriteAccess? UserWriteAccess
        {
            get { return GetAttributeValue<OpcAttributeWriteAccess?>(GetUserWriteMask, NodeAttributesMask.UserWriteMask, null); }
            // Assigning null clears the bit; any other value is stored as the raw mask.
            set { SetAttributeValue(() => this.attributes.UserWriteMask = (UInt32)value.Value, NodeAttributesMask.UserWriteMask, value, null); }
        }

        /// <summary>
        /// Gets or sets a flag that indicates whether the value attribute of a
        /// variable node can be written or not.
        /// </summary>
        /// <remarks>
        /// If the <see cref="UserWriteAccess"/> flag is explicitly set to
        /// <c>false</c>, a client MUST NOT be able to successfully write the
        /// value attribute.
        /// </remarks>
        public OpcAttributeWriteAccess? WriteAccess
        {
            get { return GetAttributeValue<OpcAttributeWriteAccess?>(GetWriteMask, NodeAttributesMask.WriteMask, null); }
            set { SetAttributeValue(() => this.attributes.WriteMask = (UInt32)value.Value, NodeAttributesMask.WriteMask, value, null); }
        }

        /// <summary>
        /// Gets the localized symbolic name of node.
        /// </summary>
        public OpcName Name =>
            this.name;

        /// <summary>
        /// Gets the identifier of parent node this node belongs to.
        /// </summary>
        public OpcNodeId ParentNodeId =>
            this.parentNodeId;

        /// <summary>
        /// Also called for children once the parent has been added, so they point at the id the
        /// server assigned.
        /// </summary>
        internal void SetNodeId(OpcNodeId value) =>
            this.parentNodeId = value;

        /// <summary>
        /// Gets a flag that indicates whether the identifier of this node
        /// can be <see langword="null"/> or not.
        /// </summary>
        protected override Boolean SupportsNullNodeId =>
            true;

        #region Methods
        /// <summary>
        /// Yields nothing here; derived commands list attributes whose target node is written or
        /// created after the add succeeds.
        /// </summary>
        internal virtual IEnumerable<(String name, OpcAttribute attribute, Object value, Func<OpcNodeId, OpcAddNode> compose)> GetNodeAttributes()
        {
            yield break;
        }

        internal virtual Opc.Ua.AddNodesItem ToServiceItem(IOpcNamespaceResolver resolver)
        {
            var value = new Opc.Ua.AddNodesItem();
            value.BrowseName = ContainerExtensions.GetContent<Opc.Ua.QualifiedName>(this.Name);
            value.NodeClass = (Opc.Ua.NodeClass)this.Category;
            value.ParentNodeId = (Opc.Ua.ExpandedNodeId)((IOpcContainer<Opc.Ua.NodeId>)this.ParentNodeId?.Resolve(resolver))?.Content;
            // A null node id sends no requested id, so the server chooses one.
            value.RequestedNewNodeId = this.NodeId.IsNull
                ? null
                : (Opc.Ua.ExpandedNodeId)((IOpcContainer<Opc.Ua.NodeId>)this.NodeId.Resolve(resolver))?.Content;
            // When no attribute bit is set, no attributes object is sent at all.
            value.NodeAttributes = this.attributes.SpecifiedAttributes == UInt32.MinValue
                ? null
                : new Opc.Ua.ExtensionObject(this.attributes);
            return value;
        }

        internal sealed class ImportedAddNode : OpcAddNode
        {
            /// <summary>
            /// Rebuilds a command from a service item; attributes of other body types are ignored
            /// and the defaults remain.
            /// </summary>
            internal ImportedAddNode(Opc.Ua.AddNodesItem command)
                : base((OpcNodeCategory)command.NodeClass, (OpcName)command.BrowseName, (OpcNodeId)command.RequestedNewNodeId, (OpcNodeId)command.ParentNodeId)
            {
                var attributes = command.NodeAttributes?.Body as Opc.Ua.NodeAttributes;
                if (attributes != null)
                    SetAttributes(attributes);
            }
        }

        /// <summary>
        /// Clears only the given attribute bits and leaves the stored value in place.
        /// </summary>
        private protected void SetNodeId(NodeAttributesMask mask) =>
            this.attributes.SpecifiedAttributes &= ~(UInt32)mask;

        /// <summary>
        /// Returns the fallback unless every bit of the mask is set, so a stored but unflagged
        /// value is never reported.
        /// </summary>
        private protected T GetAttributeValue<T>(Func<T> value, NodeAttributesMask mask, T fallback) =>
            (this.attributes.SpecifiedAttributes & (UInt32)mask) == (UInt32)mask ? value() : fallback;

        private protected virtual NodeAttributes GetAttributes() =>
            this.attributes ?? (this.attributes = new Opc.Ua.NodeAttributes());

        private protected virtual void SetAttributes(NodeAttributes attributes)
        {
            Guard.ThrowIfNullDeep(attributes, nameof(attributes), false);
            this.attributes = attributes;
        }

        /// <summary>
        /// A value equal to equalsValue means "unset": the bit is cleared and the setter action is
        /// not run.
        /// </summary>
        private protected void SetAttributeValue<T>(Action getMethod, NodeAttributesMask mask, T value, T equalsValue)
        {
            if (Object.Equals(value, equalsValue))
            {
                SetNodeId(mask);
            }
            else
            {
                getMethod();
                // The flag is set after the value is stored so a flagged attribute always holds
                // the assigned value.
                this.attributes.SpecifiedAttributes |= (UInt32)mask;
            }
        }

        private Opc.Ua.LocalizedText GetDisplayName() =>
            this.attributes.DisplayName;

        private Opc.Ua.LocalizedText GetDescription() =>
            this.attributes.Description;

        private OpcAttributeWriteAccess? GetUserWriteMask() =>
            (OpcAttributeWriteAccess?)this.attributes.UserWriteMask;

        private OpcAttributeWriteAccess? GetWriteMask() =>
            (OpcAttributeWriteAccess?)this.attributes.WriteMask;
        #endregion
    }
}
