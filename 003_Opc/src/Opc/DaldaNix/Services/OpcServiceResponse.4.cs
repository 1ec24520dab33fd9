/*
 * Turns the results a response reports into exceptions for the failed ones, and supplies a
 * response type that reports no results.
 */
namespace Opc.DaldaNix.Services
{
    using System.Collections.Generic;
    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents the response of a service request or operation.
    /// </summary>
    public abstract partial class OpcServiceResponse :
        IOpcServiceResponse, IOpcContainer<IServiceResponse>, IOpcContainer
    {
        #region Private Methods

        /// <summary>
        /// Yields lazily, so GetResults runs only when the sequence is enumerated; each bad result
        /// becomes one OpcException in result order, and other results produce nothing.
        /// </summary>
        IEnumerable<OpcException> GetExceptions()
        {
            foreach (OpcResult opcResult in GetResults())
            {
                if (opcResult.IsBad)
                    yield return new OpcException(opcResult);
            }
        }

        #endregion

        /// <summary>
        /// Because its GetResults yields nothing, GetExceptions on this response is always empty.
        /// </summary>
        internal sealed class EmptyServiceResponse
            : OpcServiceResponse
        {
            public override IEnumerable<OpcResult> GetResults()
            {
                yield break;
            }
        }
    }
}
