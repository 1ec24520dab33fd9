using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// The response for the <see cref="OpcReadNodesRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcReadNodesResponse : OpcServiceResponse<OpcValueCollection>
    {
        #region Public Override Methods

        /// <summary>
        /// Returns a collection of result objects that represents the 
        /// the operation result of each instance that was read.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per value, in order; only the status of each value is used, never the
            // value itself.
            foreach (OpcValue value in this.Results)
            {
                // A value read with a bad status still yields a result here, so callers can see
                // which read failed.
                yield return new OpcResult(value.Status.Code, ServiceKind.ReadNodes);
            }
        }

        #endregion
    }
}
