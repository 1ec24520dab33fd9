using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The node information that the <see cref="OpcBrowseResolver"/> resolves for a browsed node,
    /// together with its children that are variables.
    /// </summary>
    internal sealed class OpcResolvedNodeInfo
    {
        #region Private Fields

        private readonly OpcNodeInfo node;
        private readonly IReadOnlyList<OpcVariableNodeInfo> children;

        #endregion

        #region Construction

        internal OpcResolvedNodeInfo(OpcNodeInfo node, IReadOnlyList<OpcVariableNodeInfo> children)
        {
            this.node = node;
            this.children = children;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the children of the node that are variables, in browse order.
        /// </summary>
        public IReadOnlyList<OpcVariableNodeInfo> Children => this.children;

        #endregion

        #region Operators

        /// <summary>
        /// Gets the node information of the resolved node (null for null).
        /// </summary>
        public static implicit operator OpcNodeInfo(OpcResolvedNodeInfo value) => value?.node;

        #endregion
    }
}
