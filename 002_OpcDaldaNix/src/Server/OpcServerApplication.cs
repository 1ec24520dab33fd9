using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents base class for an OPC server application.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcServerApplication : OpcServerApplication<OpcServer>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerApplication"/> class
        /// using the specified server as the hosting endpoint.
        /// </summary>
        /// <param name="server">The <see cref="OpcServer"/> object that hosts
        /// the endpoint of the OPC server application and which will be running.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="server"/> is <see langword="null"/>.</para>
        /// </exception>
        public OpcServerApplication(OpcServer server)
            : base(server)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerApplication"/> class
        /// using the specified base address and collection of node managers to
        /// create the <see cref="OpcServer"/>.
        /// </summary>
        /// <param name="address">The address of the OPC server application.</param>
        /// <param name="nodeManagers">A sequence of <see cref="OpcNodeManager"/> objects
        /// to be assigned to the server.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <para><paramref name="address"/> contains an URI scheme that is not supported.</para>
        /// </exception>
        public OpcServerApplication(string address, IEnumerable<OpcNodeManager> nodeManagers)
            : this(new OpcServer(address, nodeManagers))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerApplication"/> class
        /// using the specified base address and collection of node managers to
        /// create the <see cref="OpcServer"/>.
        /// </summary>
        /// <param name="address">The address of the OPC server application.</param>
        /// <param name="nodeManagers">A sequence of <see cref="OpcNodeManager"/> objects
        /// to be assigned to the server.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <para><paramref name="address"/> contains an URI scheme that is not supported.</para>
        /// </exception>
        public OpcServerApplication(System.Uri address, IEnumerable<OpcNodeManager> nodeManagers)
            : this(new OpcServer(address, nodeManagers))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerApplication"/> class
        /// using the specified base address and collection of node managers to
        /// create the <see cref="OpcServer"/>.
        /// </summary>
        /// <param name="address">The address of the OPC server application.</param>
        /// <param name="nodeManagers">An array of <see cref="OpcNodeManager"/> objects
        /// to be assigned to the server.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <para><paramref name="address"/> contains an URI scheme that is not supported.</para>
        /// </exception>
        public OpcServerApplication(string address, params OpcNodeManager[] nodeManagers)
            : this(new OpcServer(address, nodeManagers))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerApplication"/> class
        /// using the specified base address and collection of node managers to
        /// create the <see cref="OpcServer"/>.
        /// </summary>
        /// <param name="address">The address of the OPC server application.</param>
        /// <param name="nodeManagers">An array of <see cref="OpcNodeManager"/> objects
        /// to be assigned to the server.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <para><paramref name="address"/> contains an URI scheme that is not supported.</para>
        /// </exception>
        public OpcServerApplication(System.Uri address, params OpcNodeManager[] nodeManagers)
            : this(new OpcServer(address, nodeManagers))
        { }
    }
}
