/*
 * Iterator helpers that yield either no node references or exactly one OpcNodeReference pairing a
 * given node with this reference as its single element.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA reference.
    /// </summary>
    public partial class OpcReference : IOpcContainer<Opc.Ua.IReference>, IOpcContainer, IOpcNodeReferenceAware
    {
        private IEnumerable<OpcNodeReference> EnumerateNoReferences()
        {
            yield break;
        }

        private IEnumerable<OpcNodeReference> EnumerateNodeReference(IOpcNode node)
        {
            // Because this is an iterator, the null check runs only when enumeration starts, not
            // when the method is called.
            ArgumentCheck.NotNull(node, ResourceStrings.Get(231889636), false);
            yield return new OpcNodeReference(node, new OpcReference[] { this });
        }

        private IEnumerable<OpcNodeReference> EnumerateNodeReferenceOf(IOpcNode node)
        {
            ArgumentCheck.NotNull(node, ResourceStrings.Get(231890033), false);
            yield return new OpcNodeReference(node, new OpcReference[] { this });
        }
    }
}
