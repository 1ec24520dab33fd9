using Opc.Ua;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents a service response that is send back by an OPC UA server.
    /// </summary>
    public abstract partial class OpcServiceResponse : IOpcServiceResponse, IOpcContainer<Opc.Ua.IServiceResponse>, IOpcContainer
    {
        #region Protected Methods

        /// <summary>
        /// Enumerates an <see cref="OpcException"/> for each bad <see cref="OpcResult"/> in the response container.
        /// </summary>
        /// <returns>
        /// An enumerable of <see cref="OpcException"/>s for all bad <see cref="OpcResult"/>s in the response container.
        /// </returns>
        protected virtual IEnumerable<OpcException> EnumerateExceptions()
        {
            // Results are produced lazily, so GetResults runs again on every enumeration and
            // reflects the current Results.
            foreach (var result in this.GetResults())
            {
                // Good and uncertain results yield nothing; with no bad result the sequence is
                // empty rather than null.
                if (result.IsBad)
                    yield return new OpcException(result);
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Represents a service response without any results.
        /// </summary>
        internal sealed class EmptyResultsResponse : OpcServiceResponse
        {
            /// <inheritdoc/>
            public override IEnumerable<OpcResult> GetResults()
            {
                // Returns an empty sequence, so EnumerateExceptions never yields an exception for
                // this response.
                yield break;
            }
        }

        #endregion
    }
}
