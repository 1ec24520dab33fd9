namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Represents the options used to wrap an OPC Classic Data Access server.
    /// </summary>
    public class OpcClassicDataAccessOptions
    {
        #region Constructors

        public OpcClassicDataAccessOptions()
        {
            this.Organization = OpcClassicOrganization.Query;
            this.SupportsBrowseTo = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets how the address space of the wrapped server is organized.
        /// </summary>
        public OpcClassicOrganization Organization { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the wrapped server supports browsing to an item id.
        /// </summary>
        public bool SupportsBrowseTo { get; set; }

        #endregion
    }
}
