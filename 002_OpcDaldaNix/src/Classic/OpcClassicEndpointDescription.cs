using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Describes an OPC Classic server together with the interfaces it implements; the first
    /// interface is its main one.
    /// </summary>
    [DebuggerDisplay("{Url}")]
    public class OpcClassicEndpointDescription
    {
        #region Constructors

        public OpcClassicEndpointDescription(Uri url, OpcClassicInterface mainInterface, IEnumerable<OpcClassicInterface> additionalInterfaces)
            : this(CreateServer(url), mainInterface, additionalInterfaces)
        {
        }

        public OpcClassicEndpointDescription(OpcClassicApplicationDescription server, OpcClassicInterface mainInterface, params OpcClassicInterface[] additionalInterfaces)
            : this(server, mainInterface, (IEnumerable<OpcClassicInterface>)additionalInterfaces)
        {
        }

        public OpcClassicEndpointDescription(OpcClassicApplicationDescription server, OpcClassicInterface mainInterface, IEnumerable<OpcClassicInterface> additionalInterfaces)
        {
            this.Server = server;
            this.Interfaces = new OpcClassicInterfaceCollection { mainInterface };

            foreach (var item in additionalInterfaces ?? Enumerable.Empty<OpcClassicInterface>())
                this.Interfaces.Add(item);

            this.Locales = new OpcLocaleCollection();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the server the endpoint leads to.
        /// </summary>
        public OpcClassicApplicationDescription Server { get; }

        /// <summary>
        /// Gets the address of the server.
        /// </summary>
        public Uri Url => this.Server.Uri;

        /// <summary>
        /// Gets the interfaces of the server; the first one is the main interface.
        /// </summary>
        public OpcClassicInterfaceCollection Interfaces { get; }

        /// <summary>
        /// Gets the locales the server is used with.
        /// </summary>
        public OpcLocaleCollection Locales { get; }

        #endregion

        #region Methods

        private static OpcClassicApplicationDescription CreateServer(Uri url)
        {
            if (!OpcClassicApplicationDescription.TryCreate(url, out var server))
                throw new ArgumentException("The address is not an OPC Classic server address.", nameof(url));

            return server;
        }

        #endregion
    }
}
