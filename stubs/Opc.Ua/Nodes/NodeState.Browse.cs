// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// browsing the references of a node.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    public abstract partial class NodeState
    {
        #region Browsing
        /// <summary>Makes a browser over the references of the node.</summary>
        public virtual NodeBrowser CreateBrowser(ISystemContext context, ViewDescription view, NodeId referenceType, bool includeSubtypes, BrowseDirection browseDirection, QualifiedName browseName, IEnumerable<IReference> additionalReferences, bool internalOnly)
        {
            var browser = new NodeBrowser(context, view, referenceType, includeSubtypes, browseDirection, browseName, additionalReferences, internalOnly);
            PopulateBrowser(context, browser);
            return browser;
        }

        /// <summary>Adds the references of the node to the browser.</summary>
        protected virtual void PopulateBrowser(ISystemContext context, NodeBrowser browser)
        {
            var references = new List<IReference>();
            GetReferences(context, references);

            foreach (var reference in references)
            {
                if (browser.IsRequired(reference.ReferenceTypeId, reference.IsInverse))
                {
                    browser.Add(reference);
                }
            }
        }
        #endregion
    }
}

namespace Opc.Ua
{
    /// <summary>Collects the references of a node that a browse asks for.</summary>
    public partial class NodeBrowser
    {
        public NodeBrowser(ISystemContext context, ViewDescription view, NodeId referenceType, bool includeSubtypes, BrowseDirection browseDirection, QualifiedName browseName, IEnumerable<IReference> additionalReferences, bool internalOnly)
        {
            SystemContext = context;
            View = view;
            ReferenceType = referenceType;
            IncludeSubtypes = includeSubtypes;
            BrowseDirection = browseDirection;
            BrowseName = browseName;
            InternalOnly = internalOnly;

            if (additionalReferences != null)
            {
                foreach (var reference in additionalReferences)
                {
                    if (IsRequired(reference.ReferenceTypeId, reference.IsInverse)) Add(reference);
                }
            }
        }

        public ISystemContext SystemContext { get; }
        public ViewDescription View { get; }
        public NodeId ReferenceType { get; }
        public bool IncludeSubtypes { get; }
        public BrowseDirection BrowseDirection { get; }
        public QualifiedName BrowseName { get; }
        public bool InternalOnly { get; }

        /// <summary>The references found, in the order added.</summary>
        public IList<IReference> References => m_references;

        /// <summary>Whether a reference of this type and direction is asked for.</summary>
        public bool IsRequired(NodeId referenceType, bool isInverse)
        {
            if (isInverse && BrowseDirection == BrowseDirection.Forward) return false;
            if (!isInverse && BrowseDirection == BrowseDirection.Inverse) return false;
            if (NodeId.IsNull(ReferenceType)) return true;
            if (referenceType == ReferenceType) return true;
            return IncludeSubtypes && SystemContext?.TypeTable != null && SystemContext.TypeTable.IsTypeOf(referenceType, ReferenceType);
        }

        /// <summary>Whether the target node passes the browse name filter.</summary>
        public bool IsRequired(NodeState target)
        {
            return target != null && (QualifiedName.IsNull(BrowseName) || target.BrowseName == BrowseName);
        }

        public void Add(IReference reference)
        {
            if (reference is NodeStateReference held && held.Target != null && !IsRequired(held.Target)) return;

            // A reference reported twice (held and implied) is kept once.
            if (m_references.Any(r => r.IsInverse == reference.IsInverse && r.ReferenceTypeId == reference.ReferenceTypeId && SameTarget(r, reference))) return;

            m_references.Add(reference);
        }

        public void Add(NodeId referenceTypeId, bool isInverse, NodeState target)
        {
            Add(new NodeStateReference(referenceTypeId, isInverse, target));
        }

        public void Add(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            Add(new NodeStateReference(referenceTypeId, isInverse, targetId));
        }

        private static bool SameTarget(IReference a, IReference b)
        {
            var x = (a as NodeStateReference)?.Target;
            var y = (b as NodeStateReference)?.Target;

            if (x != null && y != null)
            {
                return ReferenceEquals(x, y);
            }

            return a.TargetId != null && a.TargetId == b.TargetId;
        }

        /// <summary>Takes the next reference, or null when all were taken.</summary>
        public IReference Next()
        {
            return m_position < m_references.Count ? m_references[m_position++] : null;
        }

        private readonly List<IReference> m_references = new List<IReference>();
        private int m_position;
    }
}
