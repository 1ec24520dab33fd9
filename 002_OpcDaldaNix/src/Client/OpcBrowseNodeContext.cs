using System;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Holds the information using for browsing a specified base node on the server.
    /// </summary>
    public class OpcBrowseNodeContext : OpcNodeAccessContext
    {
        private readonly OpcAttributes _attributes;
        private readonly OpcBrowseNodeDegree _degree;
        private readonly OpcBrowseOptions _options;
        private readonly OpcReadOnlyNodeIdCollection _referenceTypeIds;
        private readonly OpcViewDescription _view;
        /// <summary>
        /// The version starts at zero and changes only through SetVersion.
        /// </summary>
        private uint _contextVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNodeContext"/> class.
        /// </summary>
        /// <param name="client">The client connection information for connecting.</param>
        /// <param name="browseNode">The node from where browsing is performed.</param>
        internal OpcBrowseNodeContext(OpcClient client, OpcBrowseNode browseNode)
            : base(client, browseNode.NodeId)
        {
            _view = browseNode.View;
            _attributes = browseNode.Attributes;
            _degree = browseNode.Degree;
            _options = browseNode.Options;
            _referenceTypeIds = browseNode.ReferenceTypeIds;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNodeContext"/> class for a
        /// browsed reference: browsing goes on from its target node with the default settings.
        /// </summary>
        /// <param name="client">The client connection information for connecting.</param>
        /// <param name="reference">The reference whose target node is browsed.</param>
        internal OpcBrowseNodeContext(OpcClient client, OpcReferenceDescription reference)
            : this(client, new OpcBrowseNode(reference.NodeId))
        {
        }

        /// <summary>
        /// Occurs when the address space has being changed during
        /// the life cycle of the context and is no longer valid
        /// for node browsing.
        /// </summary>
        public event EventHandler AddressSpaceExpired;

        /// <summary>
        /// Gets the node attributes to browse.
        /// </summary>
        public OpcAttributes Attributes => _attributes;

        /// <summary>
        /// Gets the node browse degree.
        /// </summary>
        public OpcBrowseNodeDegree Degree => _degree;

        /// <summary>
        /// Gets the options for the operation.
        /// </summary>
        public OpcBrowseOptions Options => _options;

        /// <summary>
        /// Gets the reference type identifiers.
        /// </summary>
        public OpcReadOnlyNodeIdCollection ReferenceTypeIds => _referenceTypeIds;

        /// <summary>
        /// Gets the address space view description which is used when
        /// browsing nodes in the context.
        /// </summary>
        public OpcViewDescription View => _view;

        /// <summary>
        /// Gets whether subtypes of the reference types are browsed; null leaves it to the
        /// options.
        /// </summary>
        internal bool? IncludeSubtypes { get; set; }

        /// <summary>
        /// Gets or sets the number of nodes browsed with one request, as the server limits it; 0
        /// while it is not known yet.
        /// </summary>
        internal uint MaxNodesPerBrowse { get; set; }

        /// <summary>
        /// Gets the context version.
        /// </summary>
        internal uint Refresh()
        {
            // Refresh does not contact the server; it only returns the version last stored through
            // SetVersion.
            return _contextVersion;
        }

        /// <summary>
        /// Sets the context version.
        /// </summary>
        /// <param name="contextVersion">The context version.</param>
        internal void SetVersion(uint contextVersion)
        {
            _contextVersion = contextVersion;
        }

        /// <summary>
        /// Raises the <see cref="AddressSpaceExpired"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnAddressSpaceExpired(EventArgs e)
        {
            AddressSpaceExpired?.Invoke(this, e);
        }

        /// <summary>
        /// Performs a update on the context.
        /// </summary>
        protected sealed override void Update()
        {
            // The base update runs first, so handlers of the event see the context after it has
            // been updated.
            base.Update();

            // Every update is reported as an expired address space, whatever the base update
            // changed.
            this.OnAddressSpaceExpired(EventArgs.Empty);
        }
    }
}
