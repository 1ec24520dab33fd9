using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Opc.Ua;

#nullable enable

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents OPC UA node references which describe the relation between one OPC UA node,
    /// represented by an <see cref="OpcNodeId">UA node Id</see>, and _other_ UA nodes,
    /// represented by <see cref="OpcNodeReference">UA node references</see>.
    /// </summary>
    [DebuggerDisplay("References")]
    public partial class OpcNodeReferenceSet : IOpcNodeReferenceAware
    {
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
            // As an iterator, this throws for null only when enumeration begins; otherwise it
            // yields nothing.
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
            // Deferred null check; the collection contents are never read and the result is always
            // empty.
            ArgumentValidator.NotNull(nodeReferenceCollection, nameof(nodeReferenceCollection), false);
            yield break;
        }
    }
}
