using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the node id handles and the deep change mask handling used by <see cref="OpcNode"/>.
    /// </summary>
    internal static class NodeStateSupport
    {
        #region NodeId Handles

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> attached to the handle of the node id, if any.
        /// </summary>
        internal static OpcNodeId GetOpcNodeIdHandle(this NodeId nodeId) =>
            nodeId?.Handle as OpcNodeId;

        /// <summary>
        /// Converts the node id to an <see cref="OpcNodeId"/> marked as derived from a name (flag two).
        /// </summary>
        internal static OpcNodeId ToSecondaryOpcNodeId(this NodeId nodeId) =>
            nodeId == null ? null : ((OpcNodeId)nodeId).SetFlagTwo();

        /// <summary>
        /// Gets the node id as the container type requested, or null.
        /// </summary>
        internal static T To<T>(this OpcNodeId nodeId) where T : class =>
            nodeId as T;

        /// <summary>
        /// Gets the context as the type requested, or null.
        /// </summary>
        internal static T To<T>(this OpcContext context) where T : class =>
            context as T;

        /// <summary>
        /// Converts the qualified name to an <see cref="OpcName"/>.
        /// </summary>
        internal static OpcName ToOpc(this QualifiedName name) =>
            name;

        /// <summary>
        /// Converts the qualified name to an <see cref="OpcName"/>.
        /// </summary>
        internal static OpcName ToOpcValue(this QualifiedName name) =>
            name;

        #endregion

        /// <summary>
        /// Gets the system context of the stack the context stands for.
        /// </summary>
        internal static ISystemContext Implementation(this OpcContext context) =>
            ((IOpcContainer<ISystemContext>)context).ContentOrDefault();

        #region Change Masks

        internal static void ClearChangeMasks(this NodeState node, OpcContext context) =>
            node.ClearChangeMasks(((IOpcContainer<ISystemContext>)context).ContentOrDefault(), false);

        internal static void ClearChangeMasksDeep(this NodeState node, OpcContext context, bool recursive) =>
            node.ClearChangeMasks(((IOpcContainer<ISystemContext>)context).ContentOrDefault(), recursive);

        internal static void PerformChangeMasksDeep(this NodeState node, OpcContext context, OpcNodeChanges changes, bool recursive)
        {
            var masks = NodeStateChangeMasks.None;
            if ((changes & OpcNodeChanges.Children) != 0) masks |= NodeStateChangeMasks.Children;
            if ((changes & OpcNodeChanges.References) != 0) masks |= NodeStateChangeMasks.References;
            if ((changes & OpcNodeChanges.Value) != 0) masks |= NodeStateChangeMasks.Value;
            if ((changes & OpcNodeChanges.NonValue) != 0) masks |= NodeStateChangeMasks.NonValue;
            if ((changes & OpcNodeChanges.Deleted) != 0) masks |= NodeStateChangeMasks.Deleted;

            node.ChangeMasks |= masks;
            if (!recursive)
                return;

            var children = new List<BaseInstanceState>();
            node.GetChildren(((IOpcContainer<ISystemContext>)context).ContentOrDefault(), children);
            foreach (var child in children)
                child.PerformChangeMasksDeep(context, changes, true);
        }

        #endregion
    }

    /// <summary>
    /// Adapts a <see cref="NodeState"/> that has no <see cref="OpcNode"/> wrapper to <see cref="IOpcNodeInfo"/>.
    /// </summary>
    internal sealed class NodeStateInfo : IOpcNodeInfo
    {
        private readonly NodeState node;

        internal NodeStateInfo(NodeState node) => this.node = node;

        internal NodeState GetContent() => this.node;

        public OpcNodeCategory Category => (OpcNodeCategory)(int)this.node.NodeClass;
        public OpcText Description => this.node.Description;
        public OpcText DisplayName => this.node.DisplayName;
        public OpcNodeId Id => this.node.NodeId.ToOpcNodeId();
        public OpcName Name => this.node.BrowseName;
        public IOpcNodeInfo Parent => (this.node as BaseInstanceState)?.Parent is NodeState parent ? OpcNode.WrapNodeState(parent) : null;
        public string SymbolicName => this.node.SymbolicName;
        public OpcAttributeWriteAccess UserWriteAccess => (OpcAttributeWriteAccess)this.node.UserWriteMask;
        public OpcAttributeWriteAccess WriteAccess => (OpcAttributeWriteAccess)this.node.WriteMask;

        public object AttributeValue(OpcAttribute attribute) => AttributeValue<object>(attribute);

        public T AttributeValue<T>(OpcAttribute attribute)
        {
            var value = new DataValue();
            this.node.ReadAttribute(((IOpcContainer<ISystemContext>)OpcContext.Empty).ContentOrDefault(), (uint)attribute, NumericRange.Empty, null, value);
            return new OpcValue(value).As<T>(default);
        }

        public IOpcNodeInfo Child(string name) =>
            Children().FirstOrDefault(child => child.Name?.Value == name || child.DisplayName?.Value == name);

        public IOpcNodeInfo Child(OpcName name) =>
            this.node.FindChild(((IOpcContainer<ISystemContext>)OpcContext.Empty).ContentOrDefault(), ((IOpcContainer<QualifiedName>)name).ContentOrDefault()) is NodeState child ? OpcNode.WrapNodeState(child) : null;

        public IOpcNodeInfo Child(OpcNamePath path)
        {
            IOpcNodeInfo self = this;
            for (int i = 0; self != null && i < path.Length; i++)
                self = self.Child(path[i]);
            return path.Length == 0 ? null : self;
        }

        public IEnumerable<IOpcNodeInfo> Children()
        {
            var children = new List<BaseInstanceState>();
            this.node.GetChildren(((IOpcContainer<ISystemContext>)OpcContext.Empty).ContentOrDefault(), children);
            return children.Select(OpcNode.WrapNodeState).ToArray();
        }

        public IEnumerable<OpcReference> References()
        {
            var references = new List<IReference>();
            this.node.GetReferences(((IOpcContainer<ISystemContext>)OpcContext.Empty).ContentOrDefault(), references);
            return references.Select(reference => new OpcReference(reference)).ToArray();
        }
    }
}
