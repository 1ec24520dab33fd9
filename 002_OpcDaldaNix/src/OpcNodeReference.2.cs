/*
 * Makes a single node reference its own reference source. The unfiltered query yields just this
 * reference, and both filtered queries check their filter and then yield nothing.
 */
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public partial class OpcNodeReference :
        IOpcNodeReferenceAware
    {
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetNodeReferences()
        {
            yield return this;
        }
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetNodeReferences(OpcReferenceFilter filter)
        {
            // Because this is an iterator, a null filter throws only once the result is
            // enumerated, not at the call.
            ArgumentValidator.ThrowIfArgumentNull(filter, StringTable.Lookup(414793813), false);
            yield break;
        }

        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferencedBy(OpcReferenceFilter filter)
        {
            ArgumentValidator.ThrowIfArgumentNull(filter, StringTable.Lookup(414794845), false);
            yield break;
        }
    }
}
