using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the configuration for an UA server and provides the implementation of the service.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcServerServiceApplication : OpcServerServiceApplication<OpcServer>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerServiceApplication"/> class.
        /// </summary>
        /// <param name="server">The instance of the server that will be associated with the application.</param>
        /// <exception cref="ArgumentNullException"><paramref name="server"/> is null.</exception>
        public OpcServerServiceApplication(OpcServer server) : base(server)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerServiceApplication"/> class.
        /// </summary>
        /// <param name="address">The URI of the server.</param>
        /// <param name="nodeManagers">The collection of node managers the server will use.</param>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> or <paramref name="nodeManagers"/> is null.</exception>
        /// <exception cref="UriFormatException">The <paramref name="address"/> is not a well-formed URI.</exception>
        public OpcServerServiceApplication(string address, IEnumerable<OpcNodeManager> nodeManagers)
            : this(new OpcServer(address, nodeManagers))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerServiceApplication"/> class.
        /// </summary>
        /// <param name="address">The URI of the server.</param>
        /// <param name="nodeManagers">The collection of node managers the server will use.</param>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> or <paramref name="nodeManagers"/> is null.</exception>
        /// <exception cref="UriFormatException">The <paramref name="address"/> is not a well-formed URI.</exception>
        public OpcServerServiceApplication(Uri address, IEnumerable<OpcNodeManager> nodeManagers)
            : this(new OpcServer(address, nodeManagers))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerServiceApplication"/> class.
        /// </summary>
        /// <param name="address">The URI of the server.</param>
        /// <param name="nodeManagers">The collection of node managers the server will use.</param>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> or <paramref name="nodeManagers"/> is null.</exception>
        /// <exception cref="UriFormatException">The <paramref name="address"/> is not a well-formed URI.</exception>
        public OpcServerServiceApplication(string address, params OpcNodeManager[] nodeManagers)
            : this(new OpcServer(address, nodeManagers))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerServiceApplication"/> class.
        /// </summary>
        /// <param name="address">The URI of the server.</param>
        /// <param name="nodeManagers">The collection of node managers the server will use.</param>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> or <paramref name="nodeManagers"/> is null.</exception>
        /// <exception cref="UriFormatException">The <paramref name="address"/> is not a well-formed URI.</exception>
        public OpcServerServiceApplication(Uri address, params OpcNodeManager[] nodeManagers)
            : this(new OpcServer(address, nodeManagers))
        {
        }

        #endregion
    }
}
