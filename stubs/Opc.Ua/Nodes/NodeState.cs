// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the base of every node of the address space, with its attributes, children, references and notifiers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Opc.Ua
{
    #region Change masks and delegates
    /// <summary>What changed on a node since the masks were last cleared.</summary>
    [Flags]
    public enum NodeStateChangeMasks
    {
        None = 0x00,
        Children = 0x01,
        References = 0x02,
        Value = 0x04,
        NonValue = 0x08,
        Deleted = 0x10
    }

    /// <summary>Called when the change masks of a node are cleared.</summary>
    public delegate void NodeStateChangedEventHandler(ISystemContext context, NodeState node, NodeStateChangeMasks changes);

    /// <summary>Reads or writes a value with no range, encoding or timestamp.</summary>
    public delegate ServiceResult NodeValueSimpleEventHandler(ISystemContext context, NodeState node, ref object value);

    /// <summary>Reads or writes a value with its range, encoding, status and timestamp.</summary>
    public delegate ServiceResult NodeValueEventHandler(ISystemContext context, NodeState node, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref StatusCode statusCode, ref DateTime timestamp);

    /// <summary>Reads or writes one non-value attribute.</summary>
    public delegate ServiceResult NodeAttributeEventHandler<T>(ISystemContext context, NodeState node, ref T value);
    #endregion

    #region INode and IReference
    /// <summary>A node of the address space.</summary>
    public partial interface INode
    {
        ExpandedNodeId NodeId { get; }
        NodeClass NodeClass { get; }
        QualifiedName BrowseName { get; }
        LocalizedText DisplayName { get; }
        ExpandedNodeId TypeDefinitionId { get; }
    }

    /// <summary>A reference from a node to a target.</summary>
    public partial interface IReference
    {
        NodeId ReferenceTypeId { get; }
        bool IsInverse { get; }
        ExpandedNodeId TargetId { get; }
    }

    /// <summary>A reference held by a node.</summary>
    public partial class NodeStateReference : IReference
    {
        public NodeStateReference(NodeId referenceTypeId, bool isInverse, NodeId targetId)
        {
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetId = targetId;
        }

        public NodeStateReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetId = targetId;
        }

        public NodeStateReference(NodeId referenceTypeId, bool isInverse, NodeState target)
        {
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            Target = target;
            TargetId = target?.NodeId;
        }

        public NodeId ReferenceTypeId { get; }
        public bool IsInverse { get; }
        public ExpandedNodeId TargetId { get; }
        public NodeState Target { get; }
    }
    #endregion

    /// <summary>
    /// The base of every node held in memory: attributes, children, references and notifiers.
    /// </summary>
    public abstract partial class NodeState : INode
    {
        #region Constructors
        protected NodeState(NodeClass nodeClass)
        {
            m_nodeClass = nodeClass;
        }
        #endregion

        #region Attributes
        public NodeClass NodeClass => m_nodeClass;
        ExpandedNodeId INode.NodeId => m_nodeId;
        ExpandedNodeId INode.TypeDefinitionId => (this as BaseInstanceState)?.TypeDefinitionId;

        /// <summary>The order in which the node was made among all nodes.</summary>
        public long SequenceId { get; } = System.Threading.Interlocked.Increment(ref s_sequence);

        private static long s_sequence;

        /// <summary>Any object the owner of the node attaches to it.</summary>
        public object Handle { get; set; }

        /// <summary>A name for the node within its parent used by generated code.</summary>
        public string SymbolicName { get; set; }

        /// <summary>Whether Create has been called on the node.</summary>
        public bool Initialized { get; set; }

        public NodeId NodeId
        {
            get => m_nodeId;
            set { if (!Equals(m_nodeId, value)) ChangeMasks |= NodeStateChangeMasks.NonValue; m_nodeId = value; }
        }

        public QualifiedName BrowseName
        {
            get => m_browseName;
            set
            {
                m_browseName = value;
                if (SymbolicName == null && value != null) SymbolicName = value.Name;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public LocalizedText DisplayName
        {
            get => m_displayName;
            set { m_displayName = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public LocalizedText Description
        {
            get => m_description;
            set { m_description = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public AttributeWriteMask WriteMask
        {
            get => m_writeMask;
            set { m_writeMask = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public AttributeWriteMask UserWriteMask
        {
            get => m_userWriteMask;
            set { m_userWriteMask = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        /// <summary>What changed since the masks were last cleared.</summary>
        public NodeStateChangeMasks ChangeMasks { get; set; }

        /// <summary>Raised when the masks are cleared with changes pending.</summary>
        public NodeStateChangedEventHandler OnStateChanged;

        /// <summary>Raised with OnStateChanged.</summary>
        public event NodeStateChangedEventHandler StateChanged;

        public NodeAttributeEventHandler<LocalizedText> OnReadDisplayName;
        public NodeAttributeEventHandler<LocalizedText> OnWriteDisplayName;
        public NodeAttributeEventHandler<LocalizedText> OnReadDescription;
        public NodeAttributeEventHandler<LocalizedText> OnWriteDescription;
        #endregion

        #region Create and initialize
        /// <summary>Sets up the node and its children, then gives it the ids and names passed.</summary>
        public void Create(ISystemContext context, NodeId nodeId, QualifiedName browseName, LocalizedText displayName, bool assignNodeIds)
        {
            Initialize(context);

            if (!NodeId.IsNull(nodeId)) NodeId = nodeId;
            if (!QualifiedName.IsNull(browseName)) BrowseName = browseName;

            if (displayName != null) DisplayName = displayName;
            else if (m_displayName == null && m_browseName != null) DisplayName = new LocalizedText(m_browseName.Name);

            if (assignNodeIds && context != null) AssignNodeIds(context);

            Initialized = true;
            ChangeMasks |= NodeStateChangeMasks.NonValue | NodeStateChangeMasks.Children;
            OnAfterCreate(context, this);
        }

        /// <summary>Sets up the node as a copy of the source (its attributes and children).</summary>
        public void Create(ISystemContext context, NodeState source)
        {
            // the node gets its own mandatory children and defaults first; the source's values go over them.
            Initialize(context);

            if (source != null)
            {
                Initialize(context, source);
                CopyChildren(context, source);
            }

            Initialized = true;
            ChangeMasks |= NodeStateChangeMasks.NonValue | NodeStateChangeMasks.Children;
            OnAfterCreate(context, this);
        }

        /// <summary>Called when Create is done, however the node was made.</summary>
        protected virtual void OnAfterCreate(ISystemContext context, NodeState node)
        {
        }

        /// <summary>Gives default values and the mandatory children. Subtypes add theirs.</summary>
        protected virtual void Initialize(ISystemContext context)
        {
            InitializeOptionalChildren(context);
        }

        /// <summary>Copies the attributes of the source. Subtypes copy theirs.</summary>
        protected virtual void Initialize(ISystemContext context, NodeState source)
        {
            // The node keeps its own identity; the source gives what the node has none of.
            SymbolicName = SymbolicName ?? source.SymbolicName;
            m_nodeId = m_nodeId ?? source.m_nodeId;
            m_browseName = m_browseName ?? source.m_browseName;
            m_displayName = m_displayName ?? source.m_displayName;
            m_description = source.m_description;
            m_writeMask = source.m_writeMask;
            m_userWriteMask = source.m_userWriteMask;

            foreach (var reference in source.m_references)
            {
                if (!m_references.Any(r => SameReference(r, reference.ReferenceTypeId, reference.IsInverse, reference.TargetId)))
                {
                    m_references.Add(reference);
                }
            }
        }

        /// <summary>
        /// Initializes the node from an encoded initialization string of the model compiler. The
        /// stand-in decodes none: the node gets its default attributes only.
        /// </summary>
        public void Initialize(ISystemContext context, string initializationString)
        {
            ApplyDefaults(context);
        }

        /// <summary>Gives the attributes a node has by default (for instances: type definition and reference type).</summary>
        internal virtual void ApplyDefaults(ISystemContext context)
        {
        }

        /// <summary>Sets up the optional children that are present.</summary>
        protected virtual void InitializeOptionalChildren(ISystemContext context)
        {
        }

        private void CopyChildren(ISystemContext context, NodeState source)
        {
            foreach (var sourceChild in source.GetChildren().OfType<BaseInstanceState>())
            {
                var child = FindChild(context, sourceChild.BrowseName) ?? ChildInSlotOf(source, sourceChild);

                if (child == null)
                {
                    child = CreateInstanceOf(sourceChild.GetType(), this);

                    if (child == null)
                    {
                        continue;
                    }

                    var placed = FindChild(context, sourceChild.BrowseName, true, child);

                    if (placed == null)
                    {
                        AddChild(child);
                    }
                    else
                    {
                        child = placed;
                    }
                }

                child.Create(context, sourceChild);
            }
        }

        /// <summary>The child of this node that stands in the property the source's child stands in.</summary>
        private BaseInstanceState ChildInSlotOf(NodeState source, BaseInstanceState sourceChild)
        {
            foreach (var slot in source.m_slots)
            {
                if (ReferenceEquals(slot.Value, sourceChild))
                {
                    m_slots.TryGetValue(slot.Key, out var child);
                    return child;
                }
            }

            return null;
        }

        internal static BaseInstanceState CreateInstanceOf(Type type, NodeState parent)
        {
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(NodeState) }, null);
            return ctor?.Invoke(new object[] { parent }) as BaseInstanceState;
        }

        /// <summary>Gives the node and its children node ids from the context's factory.</summary>
        private void AssignNodeIds(ISystemContext context)
        {
            var factory = context.NodeIdFactory;

            if (factory != null && NodeId.IsNull(m_nodeId))
            {
                NodeId = factory.New(context, this);
            }

            foreach (var child in GetChildren())
            {
                child.AssignNodeIds(context);
            }
        }
        #endregion

        #region Children
        /// <summary>The children held in the node's properties (filled by subtypes).</summary>
        internal virtual IEnumerable<NodeState> GetStaticChildren()
        {
            foreach (var slot in m_slots)
            {
                if (slot.Value != null)
                {
                    yield return slot.Value;
                }
            }
        }

        /// <summary>Every child of the node: those held in its properties, then those added.</summary>
        protected internal virtual IEnumerable<NodeState> GetChildren()
        {
            foreach (var child in GetStaticChildren())
            {
                yield return child;
            }

            foreach (var child in m_children)
            {
                yield return child;
            }
        }

        /// <summary>Each child once, in order.</summary>
        internal IEnumerable<NodeState> EnumerateChildren()
        {
            var seen = new HashSet<NodeState>(ReferenceComparer.Instance);

            foreach (var child in GetChildren())
            {
                if (child != null && seen.Add(child))
                {
                    yield return child;
                }
            }
        }

        /// <summary>Adds the node's children to the list.</summary>
        public virtual void GetChildren(ISystemContext context, IList<BaseInstanceState> children)
        {
            foreach (var child in EnumerateChildren().OfType<BaseInstanceState>())
            {
                if (!children.Contains(child))
                {
                    children.Add(child);
                }
            }
        }

        /// <summary>Adds a child node.</summary>
        public void AddChild(BaseInstanceState child)
        {
            if (child == null || m_children.Contains(child))
            {
                return;
            }

            if (child.Parent == null)
            {
                child.Parent = this;
            }

            if (NodeId.IsNull(child.ReferenceTypeId))
            {
                child.ReferenceTypeId = child.DefaultReferenceTypeId();
            }

            m_children.Add(child);
            ChangeMasks |= NodeStateChangeMasks.Children;
        }

        /// <summary>Removes a child node, from the added ones or from a property.</summary>
        public void RemoveChild(BaseInstanceState child)
        {
            if (child == null)
            {
                return;
            }

            if (!m_children.Remove(child))
            {
                foreach (var slot in m_slots.Where(s => ReferenceEquals(s.Value, child)).ToList())
                {
                    m_slots[slot.Key] = null;
                }

                // A child kept in a field is taken out through its property.
                foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanWrite && property.GetIndexParameters().Length == 0 && typeof(BaseInstanceState).IsAssignableFrom(property.PropertyType) && ReferenceEquals(property.GetValue(this), child))
                    {
                        property.SetValue(this, null);
                    }
                }
            }

            child.ChangeMasks |= NodeStateChangeMasks.Deleted;
            ChangeMasks |= NodeStateChangeMasks.Children;
        }

        /// <summary>Finds a child by its browse name.</summary>
        public BaseInstanceState FindChild(ISystemContext context, QualifiedName browseName)
        {
            return FindChild(context, browseName, false, null);
        }

        /// <summary>Follows the browse path from the given index down the children.</summary>
        public BaseInstanceState FindChild(ISystemContext context, IList<QualifiedName> browsePath, int index)
        {
            if (browsePath == null || index < 0 || index >= browsePath.Count)
            {
                return null;
            }

            var child = FindChild(context, browsePath[index]);

            return child == null || index == browsePath.Count - 1 ? child : child.FindChild(context, browsePath, index + 1);
        }

        /// <summary>Finds a child by browse name, creating it (or putting the replacement in its place) when asked.</summary>
        protected virtual BaseInstanceState FindChild(ISystemContext context, QualifiedName browseName, bool createOrReplace, BaseInstanceState replacement)
        {
            if (QualifiedName.IsNull(browseName))
            {
                return null;
            }

            foreach (var child in EnumerateChildren().OfType<BaseInstanceState>())
            {
                if (child.BrowseName == browseName)
                {
                    if (createOrReplace && replacement != null && !ReferenceEquals(child, replacement))
                    {
                        break;
                    }

                    return child;
                }
            }

            if (!createOrReplace)
            {
                return null;
            }

            // A property of the same name holds the child when there is one.
            PropertyInfo property = null;

            for (var type = GetType(); type != null && property == null; type = type.BaseType)
            {
                property = type.GetProperty(browseName.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            }

            if (property == null || !typeof(BaseInstanceState).IsAssignableFrom(property.PropertyType) || !property.CanWrite)
            {
                return null;
            }

            var instance = replacement ?? CreateInstanceOf(property.PropertyType, this);

            if (instance == null || !property.PropertyType.IsInstanceOfType(instance))
            {
                return null;
            }

            if (QualifiedName.IsNull(instance.BrowseName))
            {
                instance.BrowseName = browseName;
            }

            property.SetValue(this, instance);
            return instance;
        }

        /// <summary>Creates the child of the given browse name when the node's type declares it.</summary>
        public BaseInstanceState CreateChild(ISystemContext context, QualifiedName browseName)
        {
            return FindChild(context, browseName, true, null);
        }

        /// <summary>Reads the child held in the calling property.</summary>
        protected T GetChild<T>([CallerMemberName] string name = null) where T : BaseInstanceState
        {
            m_slots.TryGetValue(name, out var child);
            return child as T;
        }

        /// <summary>Puts a child in the calling property and gives it the property's name as browse name.</summary>
        protected void SetChild(BaseInstanceState value, [CallerMemberName] string name = null)
        {
            m_slots.TryGetValue(name, out var old);

            if (!ReferenceEquals(old, value))
            {
                Adopt(value, name);
                m_slots[name] = value;
            }
        }

        /// <summary>
        /// Puts a child in the field of the calling property, for properties whose children the
        /// class itself lists in GetChildren.
        /// </summary>
        protected void SetChild<T>(ref T field, T value, [CallerMemberName] string name = null) where T : BaseInstanceState
        {
            if (!ReferenceEquals(field, value))
            {
                Adopt(value, name);
                field = value;
            }
        }

        private void Adopt(BaseInstanceState value, string name)
        {
            if (value != null)
            {
                if (value.Parent == null) value.Parent = this;
                if (QualifiedName.IsNull(value.BrowseName)) value.BrowseName = new QualifiedName(name);
                if (value.DisplayName == null) value.DisplayName = new LocalizedText(name);
                if (NodeId.IsNull(value.ReferenceTypeId)) value.ReferenceTypeId = value.DefaultReferenceTypeId();
            }

            ChangeMasks |= NodeStateChangeMasks.Children;
        }

        /// <summary>The child with the node id, or null.</summary>
        public BaseInstanceState GetChild(NodeId nodeId)
        {
            return NodeId.IsNull(nodeId) ? null : EnumerateChildren().OfType<BaseInstanceState>().FirstOrDefault(c => c.NodeId == nodeId);
        }

        /// <summary>Whether the node is a child of this one.</summary>
        public bool HasChild(BaseInstanceState child)
        {
            return child != null && EnumerateChildren().Any(c => ReferenceEquals(c, child));
        }
        #endregion

        #region References
        /// <summary>Adds a reference to a target.</summary>
        public void AddReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            if (ReferenceExists(referenceTypeId, isInverse, targetId))
            {
                return;
            }

            m_references.Add(new NodeStateReference(referenceTypeId, isInverse, targetId));
            ChangeMasks |= NodeStateChangeMasks.References;
        }

        /// <summary>Removes a reference, telling whether it was there.</summary>
        public bool RemoveReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            var removed = m_references.RemoveAll(r => SameReference(r, referenceTypeId, isInverse, targetId)) > 0;

            if (removed)
            {
                ChangeMasks |= NodeStateChangeMasks.References;
            }

            return removed;
        }

        /// <summary>Adds the references.</summary>
        public void AddReferences(IList<IReference> references)
        {
            foreach (var reference in references)
            {
                AddReference(reference.ReferenceTypeId, reference.IsInverse, reference.TargetId);
            }
        }

        /// <summary>Whether the node has the reference (held, implied or to a child).</summary>
        public bool ReferenceExists(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            var references = new List<IReference>();
            GetReferences(null, references);
            return references.Any(r => SameReference(r, referenceTypeId, isInverse, targetId));
        }

        /// <summary>Adds every reference of the node to the list: held ones, notifiers, children and implied ones.</summary>
        public virtual void GetReferences(ISystemContext context, IList<IReference> references)
        {
            foreach (var reference in m_references)
            {
                references.Add(reference);
            }

            foreach (var notifier in m_notifiers)
            {
                references.Add(new NodeStateReference(notifier.ReferenceTypeId, notifier.IsInverse, notifier.Node));
            }

            foreach (var child in EnumerateChildren().OfType<BaseInstanceState>())
            {
                if (!NodeId.IsNull(child.ReferenceTypeId))
                {
                    references.Add(new NodeStateReference(child.ReferenceTypeId, false, child));
                }
            }
        }

        /// <summary>Returns every reference of the node: held ones, notifiers, children and implied ones.</summary>
        public IList<IReference> GetReferences()
        {
            var references = new List<IReference>();
            GetReferences(null, references);
            return references;
        }

        /// <summary>Adds the references of the given type and direction to the list.</summary>
        public void GetReferences(ISystemContext context, IList<IReference> references, NodeId referenceTypeId, bool isInverse)
        {
            var all = new List<IReference>();
            GetReferences(context, all);

            foreach (var reference in all)
            {
                if (reference.IsInverse == isInverse && reference.ReferenceTypeId == referenceTypeId)
                {
                    references.Add(reference);
                }
            }
        }

        private static bool SameReference(IReference reference, NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            return reference.IsInverse == isInverse
                && reference.ReferenceTypeId == referenceTypeId
                && reference.TargetId == targetId;
        }
        #endregion

        #region Notifiers and events
        /// <summary>A node that receives the events of this node, or that this node receives events from.</summary>
        public partial class Notifier
        {
            public Notifier(NodeState node, NodeId referenceTypeId, bool isInverse)
            {
                Node = node;
                ReferenceTypeId = referenceTypeId;
                IsInverse = isInverse;
            }

            public NodeState Node { get; }
            public NodeId ReferenceTypeId { get; }
            public bool IsInverse { get; }
        }

        /// <summary>Adds a notifier, or changes the reference type of an existing one.</summary>
        public void AddNotifier(ISystemContext context, NodeId referenceTypeId, bool isInverse, NodeState target)
        {
            if (target == null || ReferenceEquals(target, this))
            {
                return;
            }

            m_notifiers.RemoveAll(n => ReferenceEquals(n.Node, target));
            m_notifiers.Add(new Notifier(target, referenceTypeId ?? ReferenceTypeIds.HasNotifier, isInverse));
            ChangeMasks |= NodeStateChangeMasks.References;
        }

        /// <summary>Removes the notifier and the reverse one on the target.</summary>
        public void RemoveNotifier(ISystemContext context, NodeState target, bool bidirectional)
        {
            if (target == null)
            {
                return;
            }

            if (m_notifiers.RemoveAll(n => ReferenceEquals(n.Node, target)) > 0)
            {
                ChangeMasks |= NodeStateChangeMasks.References;
            }

            if (bidirectional)
            {
                target.RemoveNotifier(context, this, false);
            }
        }

        /// <summary>Adds the notifiers of the node to the list.</summary>
        public void GetNotifiers(ISystemContext context, IList<Notifier> notifiers)
        {
            foreach (var notifier in m_notifiers)
            {
                notifiers.Add(notifier);
            }
        }

        /// <summary>Whether events are monitored on the node or on a node its events reach (parent or notifier).</summary>
        public bool AreEventsMonitored => IsMonitored(new HashSet<NodeState>(ReferenceComparer.Instance));

        private bool IsMonitored(HashSet<NodeState> visited)
        {
            if (!visited.Add(this))
            {
                return false;
            }

            if (m_areEventsMonitored > 0 || m_notifiers.Any(n => n.IsInverse && n.Node.IsMonitored(visited)))
            {
                return true;
            }

            return this is BaseInstanceState instance && instance.Parent != null && instance.Parent.IsMonitored(visited);
        }

        /// <summary>Counts a monitoring of the events of the node up or down.</summary>
        public void SetAreEventsMonitored(ISystemContext context, bool areEventsMonitored, bool includeChildren)
        {
            m_areEventsMonitored = Math.Max(0, m_areEventsMonitored + (areEventsMonitored ? 1 : -1));

            if (includeChildren)
            {
                foreach (var child in EnumerateChildren())
                {
                    child.SetAreEventsMonitored(context, areEventsMonitored, true);
                }
            }
        }

        #endregion

        #region Change masks
        /// <summary>Reports the pending changes to the handlers and clears them.</summary>
        public virtual void ClearChangeMasks(ISystemContext context, bool includeChildren)
        {
            var observer = Handle as INodeChangeMaskObserver;
            observer?.BeforeClearChangeMask();

            if (includeChildren)
            {
                foreach (var child in EnumerateChildren().ToList())
                {
                    child.ClearChangeMasks(context, true);
                }
            }

            var changes = ChangeMasks;

            if (changes != NodeStateChangeMasks.None)
            {
                OnStateChanged?.Invoke(context, this, changes);
                StateChanged?.Invoke(context, this, changes);
                ChangeMasks = NodeStateChangeMasks.None;
            }

            observer?.AfterClearChangeMask();
        }

        /// <summary>Marks the changes as pending and reports them at once.</summary>
        public void PerformChangeMasks(ISystemContext context, NodeStateChangeMasks changes, bool includeChildren)
        {
            ChangeMasks |= changes;

            if (includeChildren)
            {
                foreach (var child in EnumerateChildren().ToList())
                {
                    child.ChangeMasks |= changes;
                }
            }

            ClearChangeMasks(context, includeChildren);
        }
        #endregion

        #region Attribute read and write
        /// <summary>Reads an attribute into the data value.</summary>
        public ServiceResult ReadAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, QualifiedName dataEncoding, DataValue value)
        {
            object result = null;
            ServiceResult status;
            var sourceTimestamp = DateTime.MinValue;

            try
            {
                if (attributeId == Attributes.Value)
                {
                    status = ReadValueAttribute(context, indexRange, dataEncoding, ref result, ref sourceTimestamp);
                }
                else
                {
                    status = ReadNonValueAttribute(context, attributeId, ref result);
                }
            }
            catch (ServiceResultException e)
            {
                status = e.Result ?? new ServiceResult(StatusCodes.BadInternalError);
            }

            status = status ?? ServiceResult.Good;

            if (value != null)
            {
                value.Value = ServiceResult.IsBad(status) ? null : result;
                value.StatusCode = status.StatusCode;
                value.SourceTimestamp = attributeId == Attributes.Value ? sourceTimestamp : DateTime.MinValue;
                value.ServerTimestamp = DateTime.UtcNow;
            }

            return status;
        }

        /// <summary>Reads the value attribute. Only variables and variable types have one.</summary>
        protected virtual ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
        {
            return new ServiceResult(StatusCodes.BadAttributeIdInvalid);
        }

        /// <summary>Reads an attribute other than the value.</summary>
        protected virtual ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            ServiceResult result = null;

            switch (attributeId)
            {
                case Attributes.NodeId: value = m_nodeId; break;
                case Attributes.NodeClass: value = m_nodeClass; break;
                case Attributes.BrowseName: value = m_browseName; break;

                case Attributes.DisplayName:
                {
                    var text = m_displayName;
                    if (Handle is INodeDisplayNameProvider provider) result = provider.Read(context, this, ref text);
                    else if (OnReadDisplayName != null) result = OnReadDisplayName(context, this, ref text);
                    value = text;
                    break;
                }

                case Attributes.Description:
                {
                    var text = m_description;
                    if (Handle is INodeDescriptionProvider provider) result = provider.Read(context, this, ref text);
                    else if (OnReadDescription != null) result = OnReadDescription(context, this, ref text);
                    value = text;
                    break;
                }

                case Attributes.WriteMask:
                {
                    var mask = m_writeMask;
                    if (Handle is INodeWriteMaskProvider provider) result = provider.Read(context, this, ref mask);
                    value = (uint)mask;
                    break;
                }

                case Attributes.UserWriteMask:
                {
                    var mask = m_userWriteMask;
                    if (Handle is INodeUserWriteMaskProvider provider) result = provider.Read(context, this, ref mask);
                    value = (uint)mask;
                    break;
                }

                default:
                    return new ServiceResult(StatusCodes.BadAttributeIdInvalid);
            }

            return result ?? ServiceResult.Good;
        }

        /// <summary>Writes an attribute from the data value.</summary>
        public ServiceResult WriteAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, DataValue value)
        {
            if (value == null)
            {
                return new ServiceResult(StatusCodes.BadStructureMissing);
            }

            try
            {
                if (attributeId == Attributes.Value)
                {
                    return WriteValueAttribute(context, indexRange, value.Value, value.StatusCode, value.SourceTimestamp) ?? ServiceResult.Good;
                }

                if (indexRange.Begin >= 0)
                {
                    return new ServiceResult(StatusCodes.BadIndexRangeInvalid);
                }

                return WriteNonValueAttribute(context, attributeId, value.Value) ?? ServiceResult.Good;
            }
            catch (ServiceResultException e)
            {
                return e.Result ?? new ServiceResult(StatusCodes.BadInternalError);
            }
            catch (InvalidCastException)
            {
                return new ServiceResult(StatusCodes.BadTypeMismatch);
            }
        }

        /// <summary>Writes the value attribute. Only variables and variable types have one.</summary>
        protected virtual ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
        {
            return new ServiceResult(StatusCodes.BadAttributeIdInvalid);
        }

        /// <summary>The write mask bit of an attribute, or None when the attribute has none.</summary>
        protected static AttributeWriteMask GetWriteMaskBit(uint attributeId)
        {
            return attributeId >= 2 && attributeId <= 27 && attributeId != Attributes.Value
                ? (AttributeWriteMask)(1u << (int)(attributeId - 1))
                : AttributeWriteMask.None;
        }

        /// <summary>Whether the write masks allow writing the attribute.</summary>
        protected ServiceResult CheckWriteMask(uint attributeId)
        {
            var bit = GetWriteMaskBit(attributeId);

            if ((m_writeMask & bit) == 0)
            {
                return new ServiceResult(StatusCodes.BadNotWritable);
            }

            if ((m_userWriteMask & bit) == 0)
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied);
            }

            return null;
        }

        /// <summary>Writes an attribute other than the value.</summary>
        protected virtual ServiceResult WriteNonValueAttribute(ISystemContext context, uint attributeId, object value)
        {
            if (attributeId == Attributes.NodeId || attributeId == Attributes.NodeClass)
            {
                return new ServiceResult(StatusCodes.BadNotWritable);
            }

            if (attributeId > Attributes.UserWriteMask)
            {
                return new ServiceResult(StatusCodes.BadAttributeIdInvalid);
            }

            var denied = CheckWriteMask(attributeId);

            if (denied != null)
            {
                return denied;
            }

            ServiceResult result = null;

            switch (attributeId)
            {
                case Attributes.BrowseName:
                    BrowseName = (QualifiedName)value;
                    break;

                case Attributes.DisplayName:
                {
                    var text = (LocalizedText)value;
                    if (Handle is INodeDisplayNameProvider provider) result = provider.Write(context, this, ref text);
                    else if (OnWriteDisplayName != null) result = OnWriteDisplayName(context, this, ref text);
                    if (!ServiceResult.IsBad(result)) DisplayName = text;
                    break;
                }

                case Attributes.Description:
                {
                    var text = (LocalizedText)value;
                    if (Handle is INodeDescriptionProvider provider) result = provider.Write(context, this, ref text);
                    else if (OnWriteDescription != null) result = OnWriteDescription(context, this, ref text);
                    if (!ServiceResult.IsBad(result)) Description = text;
                    break;
                }

                case Attributes.WriteMask:
                {
                    var mask = (AttributeWriteMask)Convert.ToUInt32(value);
                    if (Handle is INodeWriteMaskProvider provider) result = provider.Write(context, this, ref mask);
                    if (!ServiceResult.IsBad(result)) WriteMask = mask;
                    break;
                }

                case Attributes.UserWriteMask:
                {
                    var mask = (AttributeWriteMask)Convert.ToUInt32(value);
                    if (Handle is INodeUserWriteMaskProvider provider) result = provider.Write(context, this, ref mask);
                    if (!ServiceResult.IsBad(result)) UserWriteMask = mask;
                    break;
                }
            }

            return result;
        }
        #endregion

        public override string ToString()
        {
            return m_displayName?.Text ?? m_browseName?.Name ?? m_nodeId?.ToString() ?? GetType().Name;
        }

        #region Private Fields
        private sealed partial class ReferenceComparer : IEqualityComparer<NodeState>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(NodeState x, NodeState y) => ReferenceEquals(x, y);
            public int GetHashCode(NodeState obj) => RuntimeHelpers.GetHashCode(obj);
        }

        private readonly NodeClass m_nodeClass;
        private NodeId m_nodeId;
        private QualifiedName m_browseName;
        private LocalizedText m_displayName;
        private LocalizedText m_description;
        private AttributeWriteMask m_writeMask;
        private AttributeWriteMask m_userWriteMask;
        private int m_areEventsMonitored;
        private readonly List<BaseInstanceState> m_children = new List<BaseInstanceState>();
        private readonly Dictionary<string, BaseInstanceState> m_slots = new Dictionary<string, BaseInstanceState>();
        private readonly List<IReference> m_references = new List<IReference>();
        private readonly List<Notifier> m_notifiers = new List<Notifier>();
        #endregion
    }
}
