/*
 * Without a node, only this reference is yielded; both overloads taking a node yield nothing after
 * passing it to ArgumentCheck.NotNull.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public partial class OpcNodeReference : IOpcNodeReferenceAware
    {
        private IEnumerable<OpcNodeReference> EnumerateReferences()
        {
            yield return this;
        }
        private IEnumerable<OpcNodeReference> GetChildReferences(IOpcNode node)
        {
            // Inside an iterator, this check runs on the first MoveNext, not when the method is
            // called.
            ArgumentCheck.NotNull(node, ResourceStrings.Get(231889636), false);

            yield break;
        }
        private IEnumerable<OpcNodeReference> EnumerateReferences(IOpcNode node)
        {
            ArgumentCheck.NotNull(node, ResourceStrings.Get(231890033), false);

            yield break;
        }
    }
}
