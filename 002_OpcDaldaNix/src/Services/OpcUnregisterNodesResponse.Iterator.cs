/*
 * Gives the unregister nodes response a result sequence that is always empty.
 */
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    public partial class OpcUnregisterNodesResponse
    {
        /// <summary>
        /// Unregistering returns no per-node outcome, so this yields nothing.
        /// </summary>
        private sealed class UnregisterNodesResultIterator : IEnumerable<OpcResult>
        {
            /// <summary>
            /// The state argument is ignored; every enumeration ends at once with no results.
            /// </summary>
            public UnregisterNodesResultIterator(int state)
            {
            }

            public IEnumerator<OpcResult> GetEnumerator()
            {
                yield break;
            }

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }
    }
}
