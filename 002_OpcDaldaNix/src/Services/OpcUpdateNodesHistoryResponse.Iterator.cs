/*
 * Turns each result of an update nodes history response into an OpcResult tagged with the history
 * update service kind.
 */
using System.Collections;
using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    public partial class OpcUpdateNodesHistoryResponse
    {
        /// <summary>
        /// Yields one history update result for each result of the owner, in request order.
        /// </summary>
        private sealed class HistoryResultEnumerator : IEnumerable<OpcResult>
        {
            /// <summary>
            /// Set this before enumerating. GetEnumerator reads owner.Results only when iteration
            /// starts, and a null owner throws there.
            /// </summary>
            internal OpcUpdateNodesHistoryResponse owner;

            public HistoryResultEnumerator(int state)
            {
            }

            public IEnumerator<OpcResult> GetEnumerator()
            {
                foreach (var result in this.owner.Results)
                    yield return new OpcResult(new ServiceResult(result.StatusCode), ServiceKind.HistoryUpdate);
            }

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }
    }
}
