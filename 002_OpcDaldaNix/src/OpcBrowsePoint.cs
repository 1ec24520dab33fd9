namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node reference result within the OPC UA browser.
    /// </summary>
    public class OpcBrowsePoint : IOpcContainer<Opc.Ua.Server.ContinuationPoint>, IOpcContainer
    {
        private Opc.Ua.Server.ContinuationPoint point;
        private OpcViewDescription view;

        /// <summary>
        /// The view is wrapped once here, so View returns the same instance on every call.
        /// </summary>
        internal OpcBrowsePoint(Opc.Ua.Server.ContinuationPoint point)
        {
            ArgumentGuard.NotNull(point, ResourceStringCache.Lookup(414809105), false);

            this.point = point;
            view = new OpcViewDescription(this.point.View);
        }

        Opc.Ua.Server.ContinuationPoint IOpcContainer<Opc.Ua.Server.ContinuationPoint>.Content => point;

        object IOpcContainer.Content => point;

        /// <summary>
        /// Gets the <see cref="OpcBrowseDirection"/> of the browse operation.
        /// </summary>
        /// <value>
        /// An <see cref="OpcBrowseDirection"/> value.
        /// </value>
        public OpcBrowseDirection Direction => (OpcBrowseDirection)point.BrowseDirection;

        /// <summary>
        /// Gets the unique identifier of the point.
        /// </summary>
        /// <value>
        /// A identifier of the point.
        /// </value>
        public System.Guid Id => point.Id;

        /// <summary>
        /// Gets the index of the point.
        /// </summary>
        /// <value>
        /// A index of the point.
        /// </value>
        public int Index => point.Index;

        /// <summary>
        /// Gets the maximum number of references to return.
        /// </summary>
        /// <value>
        /// A maximum number of references to return.
        /// </value>
        public int MaxReferences => (int)point.MaxResultsToReturn;

        /// <summary>
        /// Gets the <see cref="OpcBrowseOptions"/> of the browse operation.
        /// </summary>
        /// <value>
        /// An <see cref="OpcBrowseOptions"/> value.
        /// </value>
        public OpcBrowseOptions Options => (OpcBrowseOptions)point.ResultMask;

        /// <summary>
        /// Gets the view to the node for the browse operation.
        /// </summary>
        /// <value>
        /// A <see cref="OpcViewDescription"/> value.
        /// </value>
        public OpcViewDescription View => view;
    }
}
