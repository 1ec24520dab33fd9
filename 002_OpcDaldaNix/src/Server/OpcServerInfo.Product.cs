using System;

namespace Opc.DaldaNix.Server
{
    public partial class OpcServerInfo
    {
        /// <summary>
        /// Gets or sets the URI of the product; without one the server keeps the URI of its configuration.
        /// </summary>
        internal Uri ProductUri { get; set; }
    }
}
