/*
 * Gives a reference set filtered lookups for outgoing and incoming references. Both reject a null
 * filter and otherwise yield an empty sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("References")]
    public partial class OpcNodeReferenceSet :
        IOpcNodeReferenceAware
    {
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetNodeReferences(OpcReferenceFilter filter)
        {
            // Because this is an iterator, the null check is deferred until the sequence is first
            // enumerated.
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
