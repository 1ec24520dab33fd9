using System;
using System.Diagnostics;

using Opc.DaldaNix.Client.Classic;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Describes an OPC Classic server by its address: opc.com://host/ProgId[/ClassId].
    /// </summary>
    [DebuggerDisplay("{Uri}")]
    public class OpcClassicApplicationDescription
    {
        #region Constructors

        private OpcClassicApplicationDescription(Uri uri, string host, string name, Guid classId)
        {
            this.Uri = uri;
            this.Host = host;
            this.Name = name;
            this.ClassId = classId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the address of the server.
        /// </summary>
        public Uri Uri { get; }

        /// <summary>
        /// Gets the host the server runs on.
        /// </summary>
        public string Host { get; }

        /// <summary>
        /// Gets the name (the ProgId) of the server.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the class id of the server, or <see cref="Guid.Empty"/> when the address names none.
        /// </summary>
        public Guid ClassId { get; }

        /// <summary>
        /// Gets or sets the identity used to connect to the host.
        /// </summary>
        public OpcClassicIdentity HostIdentity { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the description of the server an opc.com address names; false for any other address.
        /// </summary>
        public static bool TryCreate(Uri address, out OpcClassicApplicationDescription description)
        {
            description = null;

            if (address == null || !address.IsAbsoluteUri || address.Scheme != "opc.com")
                return false;

            var segments = address.AbsolutePath.Trim('/').Split('/');

            if (segments.Length == 0 || segments[0].Length == 0)
                return false;

            var classId = Guid.Empty;

            if (segments.Length > 1 && !Guid.TryParse(Uri.UnescapeDataString(segments[1]), out classId))
                return false;

            description = new OpcClassicApplicationDescription(
                    address, address.Host, Uri.UnescapeDataString(segments[0]), classId);
            return true;
        }

        public override string ToString()
        {
            return this.Uri.ToString();
        }

        #endregion
    }
}
