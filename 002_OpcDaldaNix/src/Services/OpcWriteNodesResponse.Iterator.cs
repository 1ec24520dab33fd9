using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    public partial class OpcWriteNodesResponse
    {
        /// <summary>
        /// Yields one write result for each status of the owner, in request order.
        /// </summary>
        private sealed class WriteNodesResultIterator : IEnumerable<OpcResult>
        {
            internal OpcWriteNodesResponse owner;

            public WriteNodesResultIterator(int state)
            {
            }

            public IEnumerator<OpcResult> GetEnumerator()
            {
                foreach (var status in this.owner.Results)
                    yield return new OpcResult(status.Code, ServiceKind.Write);
            }

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }
    }
}
