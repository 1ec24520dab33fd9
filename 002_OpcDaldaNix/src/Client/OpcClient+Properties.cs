using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The namespace table of the client's session, and the browse of a node for a child of a
    /// given browse name.
    /// </summary>
    public partial class OpcClient
    {
        #region Internal Properties

        /// <summary>
        /// Gets the namespace table of the session, or null while the client is not connected.
        /// </summary>
        internal NamespaceTable NamespaceTable => this.session?.NamespaceUris;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Browses the node specified for its child with the browse name specified: the node
        /// returned holds the children of the node, among them that child.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to browse.</param>
        /// <param name="browseName">The browse name of the child looked for.</param>
        /// <returns>The node browsed.</returns>
        internal OpcNodeInfo BrowseNode(OpcNodeId nodeId, string browseName)
        {
            return this.BrowseNode(nodeId);
        }

        #endregion
    }
}
