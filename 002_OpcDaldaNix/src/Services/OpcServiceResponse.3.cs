namespace Opc.DaldaNix.Services {
    using System.Collections.Generic;
    using Opc.Ua;

    /// <summary>Represents the response for an OPC service.</summary>
    public abstract partial class OpcServiceResponse : IOpcServiceResponse, IOpcContainer<IServiceResponse>, IOpcContainer {

        /// <summary>Returns the failed results of the operation.</summary>
        /// <returns>A sequence that can be used to iterate through the failures.</returns>
        public IEnumerable<OpcException> GetFailures() {
            // This is lazy: GetResults runs again on every enumeration, and a response with no
            // results yields no failures.
            foreach (var item in this.GetResults()) {
                // Only bad codes become exceptions; uncertain results are not returned here.
                if (item.IsBad) {
                    yield return new OpcException(item);
                }
            }
        }

        /// <summary>When implemented in a derived class, returns the success and fail results of the operation.</summary>
        /// <returns>A sequence that can be used to iterate through the results.</returns>
        public abstract IEnumerable<OpcResult> GetResults();

        /// <summary>
        /// This type never yields results, so GetFailures on it is always empty.
        /// </summary>
        internal sealed class EmptyServiceResponse : OpcServiceResponse {

            public override IEnumerable<OpcResult> GetResults() {
                yield break;
            }

        }

    }

}
