using System;
using System.Collections;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Describes a response to a service request to browse the specified nodes; provides a 
    /// collection of browse result objects (<see cref="OpcResult"/>; assignable) which can be
    /// used to access result (or error) information for each individual browse operation.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcBrowseResponse : OpcServiceResponse<BrowseResultCollection>
    {
        #region Public Methods

        /// <summary>
        /// Returns an enumeration of the results of the individual operations.
        /// </summary>
        /// <returns>
        /// An enumeration that can be used to iterate through the results.
        /// </returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            // Each browse result becomes one entry in request order; only the status code is
            // carried over.
            foreach (var result in this.Results)
            {
                yield return new OpcResult((ServiceResult)result.StatusCode, 
                    OpcServiceId.Browse);
            }
        }
        #endregion
    }
}
