using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Provides the basic implementation for a service response
    /// with the required property members.
    /// </summary>
    public abstract partial class OpcServiceResponse : IOpcServiceResponse, IOpcContainer<IServiceResponse>, IOpcContainer
    {
        #region IOpcResponse Members

        /// <summary>
        /// Returns a collection of exception objects that represents the request 
        /// errors that occurred while getting the results of the operation.
        /// </summary>
        public IEnumerable<OpcException> GetErrors()
        {
            // Errors come from a fresh enumeration of the results, so every call re-runs the
            // subclass iterator.
            foreach (OpcResult result in this.GetResults())
            {
                // Yield exception for each bad 
                // or failed operation result.
                if (result.IsBad)
                    yield return new OpcException(result);
            }
        }

        /// <summary>
        /// Returns a collection of result objects that represents the 
        /// the operation result of each instance affected by the request.
        /// </summary>
        public abstract IEnumerable<OpcResult> GetResults();

        #endregion

        #region Internal Classes

        /// <summary>
        /// Stands in for a response with no items: results and errors are both empty.
        /// </summary>
        internal sealed class EmptyServiceResponse : OpcServiceResponse
        {
            #region IOpcResponse Members

            /// <summary>
            /// Yields nothing, so the errors derived from it are always empty too.
            /// </summary>
            public override IEnumerable<OpcResult> GetResults()
            {
                yield break;
            }

            #endregion
        }

        #endregion
    }
}
