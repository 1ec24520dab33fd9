/*
 * Lets an OpcReference answer reference queries: the parameterless lookup yields nothing, while
 * both id-based lookups yield one OpcNodeReference pairing the given node id with this reference
 * alone.
 */
using Opc.Ua;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A lightweight external reference of a node in the UA server address space.
    /// </summary>
    public partial class OpcReference : IOpcContainer<Ua.IReference>, IOpcNodeReferenceAware
    {
        #region Methods

        /// <inheritdoc/>
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferences()
        {
            // Yields an empty sequence rather than null, so callers can enumerate the result
            // directly.
            yield break;
        }

        /// <inheritdoc/>
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferences(OpcNodeId nodeId)
        {
            // As this is an iterator, a null id throws only once enumeration starts, not at the
            // call.
            ArgumentValidator.Validate(nodeId, nameof(nodeId), false);

            yield return new OpcNodeReference(nodeId, new OpcReference[] { this });
        }

        /// <inheritdoc/>
        IEnumerable<OpcNodeReference> IOpcReferenceAware.GetReferences(OpcNodeId nodeId)
        {
            // Same deferred check as above: the exception surfaces on the first MoveNext.
            ArgumentValidator.Validate(nodeId, nameof(nodeId), false);

            yield return new OpcNodeReference(nodeId, new OpcReference[] { this });
        }

        #endregion
    }
}
