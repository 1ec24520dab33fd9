using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix {
    /// <summary>
    /// A set of node references a node is involved in.
    /// </summary>
    [DebuggerDisplay("References")]
    public partial class OpcNodeReferenceSet : IOpcNodeReferenceAware {
        #region Private Members

        /// <summary>
        /// The sequence is kept as given and is never copied here. Each enumeration re-runs it, so
        /// a lazy source yields fresh results and can change between calls.
        /// </summary>
        readonly IEnumerable<OpcNodeReference> references;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReferenceSet"/> class.
        /// </summary>
        /// <param name="references">One or multiple references this instance is comprised of.</param>
        public OpcNodeReferenceSet(IEnumerable<OpcNodeReference> references) {
            // Rejects a null sequence so the enumerations below never see null. An empty sequence
            // is accepted and simply yields nothing.
            ArgumentValidator.ThrowIfNull(references, nameof(references), false);
            
            this.references = references;
        }

        #endregion

        #region Methods

        /// <summary>
        /// RootHidden lets the debugger show the materialized references directly instead of this
        /// wrapper property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        OpcNodeReference[] DebugInfo => this.references.ToArray();

        /// <summary>
        /// Gets all references for the node referenced with <see cref="OpcNodeReferenceSource.To(Opc.DaldaNix.IOpcNode)"/>.
        /// </summary>
        /// <returns>
        /// A collection of node references.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences() {
            // Returns the stored sequence itself, so the caller enumerates the same lazy source.
            return this.references;
        }

        /// <summary>
        /// Gets all references for the specified node.
        /// </summary>
        /// <param name="node">The node to retrieve all references for.</param>
        /// <returns>
        /// A collection of node references for the specified <paramref name="node"/>.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences(IOpcNode node) {
            // Each match yields two items, the reference and then its opposite, so the result
            // holds twice as many items as there are matches.
            foreach (var reference in this.references) {

                // IOpcNode is an interface, so == here compares object identity. A different
                // instance with the same Id does not match.
                if (reference.Source == node) {
                    yield return reference;
                    yield return reference.GetOppositeReference();
                }
                else if (reference.Target == node) {
                    yield return reference;
                    yield return reference.GetOppositeReference();
                }
            }
        }

        /// <summary>
        /// Gets all references for the specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to retrieve all references for.</param>
        /// <returns>
        /// A collection of node references for the specified <paramref name="nodeId"/>.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences(OpcNodeId nodeId) {
            // Matching by identifier only applies to ends that are not bound to a node object. A
            // reference holding the node instance is not found by its Id here.
            foreach (var reference in this.references) {

                // The target end is checked first. A reference matching on both ends yields one
                // pair, not two.
                if (reference.Target == null && reference.TargetId == nodeId) {
                    yield return reference;
                    yield return reference.GetOppositeReference();
                }
                else if (reference.Source == null && reference.SourceId == nodeId) {
                    yield return reference;
                    yield return reference.GetOppositeReference();
                }
            }
        }

        #endregion
    }
}
