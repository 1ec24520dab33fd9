namespace Opc.DaldaNix.Services
{
    using Opc.Ua;

    /// <summary>
    ///   The class that defines an OPC service response.
    /// </summary>
    /// <typeparam name="T">The results of the OPC service response.</typeparam>
    public abstract class OpcServiceResponse<T>
        : OpcServiceResponse
        where T : class, new()
    {
        /// <summary>
        /// Stays null only after the internal constructor that takes a stack response; derived
        /// classes then assign it from that response.
        /// </summary>
        private T results;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcServiceResponse"/> class.
        /// </summary>
        protected OpcServiceResponse()
            : this(new OpcServiceResponseHeader())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcServiceResponse"/> class using the specified header.
        /// </summary>
        /// <param name="header">The service response header.</param>
        protected OpcServiceResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcServiceResponse"/> class using the specified
        ///   header and diagnostC information.
        /// </summary>
        /// <param name="header">The service response header.</param>
        /// <param name="diagnosticInfos">The response diagnostC information.</param>
        protected OpcServiceResponse(IOpcServiceResponseHeader header, DiagnosticInfoCollection diagnosticInfos)
            : this(header, null, diagnosticInfos)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcServiceResponse"/> class using the specified
        ///   header, and response results and diagnostC information.
        /// </summary>
        /// <param name="header">The service response header.</param>
        /// <param name="results">The results of the response.</param>
        /// <param name="diagnosticInfos">The response diagnostC information.</param>
        protected OpcServiceResponse(IOpcServiceResponseHeader header, T results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, diagnosticInfos)
        {
            // A null results argument becomes an empty instance, so callers of Results never see
            // null after the public constructors.
            this.results = results ?? new T();
        }

        /// <summary>
        /// Leaves results unset; the deriving constructor must fill Results itself or it remains
        /// null.
        /// </summary>
        private protected OpcServiceResponse(IServiceResponse response)
            : base(response)
        { }

        /// <summary>
        ///   Gets the response results of the service call.
        /// </summary>
        /// <value>
        ///   A <typeparamref name="T"/> value for the response results of
        ///   the service call.
        /// </value>
        public T Results
        {
            get => this.results;
            protected set => this.results = value;
        }
    }
}
