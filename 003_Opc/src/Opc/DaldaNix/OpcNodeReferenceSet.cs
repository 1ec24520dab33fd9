namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// A set of references for a single node.
    /// </summary>
    [DebuggerDisplay("References")]
    public class OpcNodeReferenceSet
    : IOpcNodeReferenceAware
    {
        #region Construction / Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReferenceSet"/> class.
        /// </summary>
        public OpcNodeReferenceSet(IEnumerable<OpcNodeReference> references)
        {
            Guard.ThrowIfNullDeep(references, nameof(references), false);

            // The sequence is stored as given, not copied, so a lazy source is enumerated again on
            // every GetReferences call.
            this.items = references;
        }

        #endregion
        #region Non-Public Properties

        /// <summary>
        /// RootHidden shows the items directly in the debugger; this also enumerates the sequence.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        private OpcNodeReference[] DebugInfo => this.items.ToArray();

        #endregion
        #region Interface: IOpcNodeReferenceAware

        /// <summary>
        /// Returns the node references of this object.
        /// </summary>
        public IEnumerable<OpcNodeReference> GetReferences() => this.items;

        /// <summary>
        /// Returns the node references with the specified node of this object.
        /// </summary>
        public IEnumerable<OpcNodeReference> GetReferences(IOpcNode node)
        {
            Guard.ThrowIfNullDeep(node, nameof(node), false);

            foreach (var references in this.GetReferences()) {
                // object.Equals handles a null NodeId on either side without throwing.
                if (object.Equals(references.NodeId, node.Id)) {
                    yield return references;
                }
            }
        }

        /// <summary>
        /// Returns the node references with the specified node ID of this object.
        /// </summary>
        public IEnumerable<OpcNodeReference> GetReferences(OpcNodeId nodeId)
        {
            // The null check runs only on the first MoveNext, because iterator methods delay their
            // body until enumeration.
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

            foreach (var references in this.GetReferences()) {
                if (object.Equals(references.NodeId, nodeId)) {
                    yield return references;
                }
            }
        }

        #endregion
        #region Non-Public Members

        private readonly IEnumerable<OpcNodeReference> items;

        #endregion
    }
}
