using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides access to an application which is used for reading and writing data
    /// to a remote OPC UA server.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcClientApplication : OpcClientApplication<OpcClient>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientApplication"/> class.
        /// </summary>
        /// <param name="client">The OPC UA client.</param>
        public OpcClientApplication(OpcClient client) : base(client)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientApplication"/> class.
        /// </summary>
        /// <param name="serverUri">The OPC UA server's URI.</param>
        public OpcClientApplication(string serverUri) : this(new OpcClient(serverUri))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientApplication"/> class.
        /// </summary>
        /// <param name="serverUri">The OPC UA server's URI.</param>
        public OpcClientApplication(Uri serverUri) : this(new OpcClient(serverUri))
        {
        }

        #endregion
    }
}
