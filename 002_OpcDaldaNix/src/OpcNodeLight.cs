/*
 * Gives a read-only view of an OPC UA node state for code that works with node info. Most
 * properties first ask the state for an attached OpcNode and return that node's values; only
 * states without one are read directly. Description, display name, id and name are kept as wrapper
 * values, and each is rebuilt when it no longer matches the state's current value. Create is the
 * factory for these views and picks a variable-specific subclass for variable states. The child
 * lookups, child enumeration and attribute reads all work from the wrapped state's own children,
 * references and ReadAttribute.
 */
using System.Collections.Generic;
using System.Linq;

using static Opc.DaldaNix.OpcContainerExtensions;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node as seen through the eyes of the OPC UA server.
    /// </summary>
    /// <seealso cref="IOpcNodeInfo"/>
    /// <seealso cref="IOpcNodeModellingOrder"/>
    /// <seealso cref="OpcContainer{Opc.Ua.NodeState}"/>
    [System.Diagnostics.DebuggerDisplay("{Category}, Name = {DisplayName}")]
    internal class OpcNodeLight : IOpcNodeInfo, IOpcNodeModellingOrder, IOpcNodeContainer<Opc.Ua.NodeState>
    {
        /// <summary>
        /// The wrapped state. Every member reads from it, and the constructor expects it to be
        /// non-null.
        /// </summary>
        private readonly Opc.Ua.NodeState content;

        /// <summary>
        /// Cached wrappers that are used only when no OpcNode is attached. Each getter replaces its
        /// wrapper when the wrapper's content differs from the state's current value, so later
        /// changes to the state are picked up.
        /// </summary>
        private OpcText        description;
        private OpcText        displayName;
        private OpcNodeId      id;
        private OpcName        name;
        private IOpcNodeInfo   parent;

        /// <summary>
        /// Protected, so instances are built through Create, which chooses between this class and
        /// the variable subclass.
        /// </summary>
        protected OpcNodeLight(Opc.Ua.NodeState content)
        {
            Debug.Expect(content != null, nameof(content) + " != null");
            this.content = content;
        }

        public OpcNodeCategory Category
        {
            get
            {
                OpcNode node = this.content.GetNode() as OpcNode;
                // Without an attached node, the state's NodeClass is cast numerically to
                // OpcNodeCategory.
                return (node == null) ? (OpcNodeCategory)this.content.NodeClass : node.Category;
            }
        }

        Opc.Ua.NodeState IOpcContainer<Opc.Ua.NodeState>.Content
        {
            get { return this.content; }
        }

        object IOpcContainer.Content
        {
            get { return this.content; }
        }

        public OpcText Description
        {
            get
            {
                OpcNode node = this.content.GetNode() as OpcNode;
                if (node != null)
                {
                    return node.Description;
                }

                // The cached wrapper is replaced only when its content differs from the state's
                // current description, so repeated reads reuse one wrapper.
                if (this.description.GetContent() != this.content.Description)
                {
                    this.description   = this.content.Description;
                }

                return this.description;
            }
        }

        public OpcText DisplayName
        {
            get
            {
                OpcNode node = this.content.GetNode() as OpcNode;
                if (node != null)
                {
                    return node.DisplayName;
                }

                if (this.displayName.GetContent() != this.content.DisplayName)
                {
                    this.displayName   = this.content.DisplayName;
                }

                return this.displayName;
            }
        }

        public OpcNodeId Id
        {
            get
            {
                OpcNode node = this.content.GetNode() as OpcNode;
                if (node != null)
                {
                    return node.Id;
                }

                if (this.id.GetContent() != this.content.NodeId)
                {
                    // AsPresenter builds a new OpcNodeId from the state's NodeId, and a null
                    // NodeId gives a null id.
                    this.id   = this.content.NodeId.AsPresenter();
                }

                return this.id;
            }
        }

        bool IOpcNodeModellingOrder.IsOptional
        {
            // Only instance states carry a modelling rule. The result compares that rule id with
            // the Optional rule.
            get { return (this.content as Opc.Ua.BaseInstanceState)?.ModellingRuleId == Opc.Ua.ObjectIds.ModellingRule_Optional; }
        }

        public OpcName Name
        {
            get
            {
                OpcNode node = this.content.GetNode() as OpcNode;
                if (node != null)
                {
                    return node.Name;
                }

                if (this.name.GetContent() != this.content.BrowseName)
                {
                    this.name  = this.content.BrowseName;
                }

                return this.name;
            }
        }

        public IOpcNodeInfo Parent
        {
            get
            {
                OpcNode node = this.content.GetNode() as OpcNode;
                if (node != null)
                {
                    return ((IOpcNodeInfo)node).Parent;
                }

                Opc.Ua.BaseInstanceState baseInstance = this.content as Opc.Ua.BaseInstanceState;
                if (baseInstance != null)
                {
                    // A parent can only be found for instance states. For any other state, the
                    // cached value is returned, which starts out null.
                    Opc.Ua.NodeState parent = baseInstance.Parent;
                    if (parent != null) {
                        // The first lookup goes through WrapNodeState. Later, only a cached light
                        // view is rebuilt when the state's parent changed; any other cached info
                        // is kept.
                        if (this.parent == null)
                        {
                            this.parent = OpcNode.WrapNodeState(parent);
                        }
                        else
                        {
                            OpcNodeLight light = this.parent as OpcNodeLight;
                            if (light != null && light.GetContent() != parent)
                            {
                                this.parent = OpcNodeLight.Create(parent);
                            }
                        }
                    }
                }

                return this.parent;
            }
        }

        OpcModellingRule? IOpcNodeModellingOrder.Rule
        {
            // The modelling rule id is cast to OpcNodeId before lookup. A state that is not an
            // instance passes a null id.
            get { return OpcModellingRules.GetModellingRule((OpcNodeId)(this.content as Opc.Ua.BaseInstanceState)?.ModellingRuleId); }
        }

        public string SymbolicName
        {
            get
            {
                OpcNode node = this.content.GetNode() as OpcNode;
                if (node != null)
                {
                    return node.SymbolicName;
                }

                // Reached only when no OpcNode is attached; the state's own symbolic name is
                // returned as is.
                return this.content.SymbolicName;
            }
        }

        public OpcAttributeWriteAccess UserWriteAccess
        {
            // The state's user write mask is cast straight to the flags enum. The same holds for
            // WriteAccess with the plain write mask.
            get { return (OpcAttributeWriteAccess)this.content.UserWriteMask; }
        }

        public OpcAttributeWriteAccess WriteAccess
        {
            get { return (OpcAttributeWriteAccess)this.content.WriteMask; }
        }

        internal static OpcNodeLight Create(Opc.Ua.NodeState node)
        {
            if (node == null)
            {
                return null;
            }

            // Variable states get OpcVariableNodeLight, and every other state gets the base view.
            // A null state gives null.
            if (node is Opc.Ua.BaseVariableState variableNode)
            {
                return new OpcVariableNodeLight(variableNode);
            }

            return new OpcNodeLight(node);
        }

        public object AttributeValue(OpcAttribute attribute)
        {
            var value = new Opc.Ua.DataValue();
            // Reads with an empty context, the full numeric range and no data encoding. The result
            // lands in the fresh DataValue, which OpcValue then unwraps.
            this.content.ReadAttribute(OpcContext.Empty.GetContent(), (uint)attribute, Opc.Ua.NumericRange.Empty, null, value);
            return new OpcValue(value).Value;
        }

        public T AttributeValue<T>(OpcAttribute attribute)
        {
            var value = new Opc.Ua.DataValue();
            this.content.ReadAttribute(OpcContext.Empty.GetContent(), (uint)attribute, Opc.Ua.NumericRange.Empty, null, value);
            // Converts the read value to T, with default(T) as the fallback value passed to As.
            return new OpcValue(value).As<T>(default(T));
        }

        public IOpcNodeInfo Child(string name)
        {
            Debug.Expect(name != null, nameof(name) + " != null");

            // A child matches on browse name or display name text, and the first in child order
            // wins. Unlike the other overloads, this returns the child's attached node when there
            // is one, and a light view otherwise.
            return this.content
                .GetChildren()
                .Select(child => new
                {
                    State = child,
                    Name  = child.BrowseName.Name,
                })
                .Select(state => new
                {
                    State       = state,
                    DisplayName = state.State.DisplayName.Text,
                })
                .Where(state => state.State.Name != null && state.State.Name == name || state.DisplayName != null && state.DisplayName == name)
                .Select(state => (state.State.State.GetNode() as IOpcNodeInfo) ?? OpcNodeLight.Create(state.State.State))
                .FirstOrDefault();
        }

        public IOpcNodeInfo Child(OpcName name)
        {
            Debug.Expect(name != null, nameof(name) + " != null");

            // Matches on the whole qualified name, namespace included. Unlike Child(string), the
            // result is always a light view, even when the child has an attached node.
            Opc.Ua.QualifiedName qualifiedName = name.GetContent();
            foreach (Opc.Ua.NodeState child in this.content.GetChildren())
            {
                if (child.BrowseName == qualifiedName)
                {
                    return OpcNodeLight.Create(child);
                }
            }

            return null;
        }

        public IOpcNodeInfo Child(OpcNamePath namePath)
        {
            Debug.Expect(namePath != null, nameof(namePath) + " != null");

            // An empty path gives null, not this node.
            if (namePath.Length == 0)
            {
                return null;
            }

            IOpcNodeInfo node = this;
            for (int i = 0; i < namePath.Length; i++)
            {
                // Each step searches only the current node's children, so the first segment with
                // no match ends the walk with null.
                node = node.Child(namePath[i]);
                if (node == null)
                {
                    return null;
                }
            }

            return node;
        }

        public IEnumerable<IOpcNodeInfo> Children()
        {
            // Evaluated lazily, and each enumeration creates new view objects for the current
            // children of the state.
            foreach (Opc.Ua.NodeState child in this.content.GetChildren())
            {
                yield return OpcNodeLight.Create(child);
            }
        }

        public IEnumerable<OpcReference> References()
        {
            // Each reference of the state is wrapped in a new OpcReference as the sequence is
            // enumerated.
            foreach (Opc.Ua.IReference reference in this.content.GetReferences())
            {
                yield return new OpcReference(reference);
            }
        }
    }
}
