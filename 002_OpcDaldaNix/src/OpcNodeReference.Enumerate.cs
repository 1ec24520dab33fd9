using System.Collections;
using System.Collections.Generic;
using Opc.Ua;

#nullable enable

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA node reference which describes the relation between one
    /// OPC UA node, represented by an <see cref="OpcNodeId"/> (<see cref="OpcNodeReference.Node"/>)
    /// and _another_ OPC UA node (<see cref="OpcNodeReference.TargetNode"/>) identified by
    /// the <see cref="OpcNodeReferenceType">type of the reference</see>
    /// (<see cref="OpcNodeReference.ReferenceType"/>).
    /// </summary>
    public partial class OpcNodeReference : IOpcNodeReferenceAware
    {
        /// <summary>
        /// Returns an enumerable that yields this <see cref="OpcNodeReference"/>
        /// instance as its only element.
        /// </summary>
        /// <returns>
        /// <see cref="IEnumerable{OpcNodeReference}"/> instance containing this
        /// node reference.
        /// </returns>
        IEnumerable<OpcNodeReference> Enumerate()
        {
            // Yields the same instance each time rather than a copy.
            yield return this;
        }

        /// <summary>
        /// Validates the specified <see cref="OpcNodeReferenceSet"/> and returns
        /// an empty sequence of <see cref="OpcNodeReference"/> instances.
        /// </summary>
        /// <param name="nodeReferenceSet">
        /// The <see cref="OpcNodeReferenceSet"/> instance to validate.
        /// </param>
        /// <returns>
        /// An empty <see cref="IEnumerable{OpcNodeReference}"/> instance.
        /// </returns>
        IEnumerable<OpcNodeReference> Enumerate(OpcNodeReferenceSet nodeReferenceSet)
        {
            // The null check runs on the first MoveNext, not at the call; afterwards the sequence
            // is empty.
            ArgumentValidator.NotNull(nodeReferenceSet, nameof(nodeReferenceSet), false);
            yield break;
        }

        /// <summary>
        /// Validates the specified <see cref="OpcNodeReferenceCollection"/> and
        /// returns an empty sequence of <see cref="OpcNodeReference"/> instances.
        /// </summary>
        /// <param name="nodeReferenceCollection">
        /// The <see cref="OpcNodeReferenceCollection"/> instance to validate.
        /// </param>
        /// <returns>
        /// An empty <see cref="IEnumerable{OpcNodeReference}"/> instance.
        /// </returns>
        IEnumerable<OpcNodeReference> Enumerate(OpcNodeReferenceCollection nodeReferenceCollection)
        {
            // Same as above: deferred null check, then an empty sequence regardless of the
            // collection contents.
            ArgumentValidator.NotNull(nodeReferenceCollection, nameof(nodeReferenceCollection), false);
            yield break;
        }
    }
}
