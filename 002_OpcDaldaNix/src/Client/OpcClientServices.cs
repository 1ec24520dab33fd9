using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an access to the service methods of an <see cref="OpcClient"/>.
    /// </summary>
    public class OpcClientServices
    {
        private readonly OpcClient client;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientServices"/> class.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> which owns the <see cref="OpcClientServices"/> instance.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="client"/> is <see langword="null"/>.
        /// </exception>
        internal OpcClientServices(OpcClient client)
        {
            ArgumentGuard.NotNull(client, StringResources.Lookup(414795171), false);

            this.client = client;
        }

        #region Properties
        
        /// <summary>
        /// Gets the browsing services for OPC UA Information Models.
        /// </summary>
        [CLSCompliant(false)]
        public Services.IOpcBrowseService Browse
        {
            // No separate service object exists; the client implements each interface itself.
            get { return this.client; }
        }

        /// <summary>
        /// Gets the read services for OPC UA attribute data of nodes.
        /// </summary>
        [CLSCompliant(false)]
        public Services.IOpcReadNodesService ReadNodes
        {
            get { return this.client; }
        }

        /// <summary>
        /// Gets the read services for OPC UA historical attribute data of nodes.
        /// </summary>
        [CLSCompliant(false)]
        public Services.IOpcReadNodesHistoryService ReadNodesHistory
        {
            get { return this.client; }
        }

        /// <summary>
        /// Gets the write services for OPC UA attribute data of nodes.
        /// </summary>
        [CLSCompliant(false)]
        public Services.IOpcWriteNodesService WriteNodes
        {
            get { return this.client; }
        }

        #endregion
    }
}
