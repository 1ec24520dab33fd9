using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Turns a browse command and the references browsed for it into the node information of the
    /// browsed node, with the targets of those references as its children.
    /// </summary>
    internal class OpcBrowseResolver
    {
        #region Public Properties

        /// <summary>
        /// Gets the resolver the client uses for its browse commands.
        /// </summary>
        public static OpcBrowseResolver Default { get; } = new OpcBrowseResolver();

        #endregion

        #region Public Methods

        /// <summary>
        /// Resolves the node information of the node browsed by the specified command.
        /// </summary>
        /// <param name="context">The context of the client that browsed the node.</param>
        /// <param name="command">The command that browsed the node.</param>
        /// <param name="references">The references browsed for the command (empty when its browse failed).</param>
        /// <returns>
        /// The node information, typed by the node class of the node; its children are the targets
        /// of the <paramref name="references"/>, typed by their category and type definition.
        /// </returns>
        public OpcResolvedNodeInfo Resolve(OpcContext context, OpcBrowseNode command, ReferenceDescriptionCollection references)
        {
            var client = (OpcClient)context.Owner;

            // The client types the node by the node class it reads for it; an unknown node gives a
            // plain node info.
            var nodeInfo = client.BrowseNodeInfo(new[] { command }).First();

            // The browsed references are the children, so the node is not browsed again for them;
            // the children themselves are browsed when first asked for.
            var children = nodeInfo.EnsureChildren();
            var enumerator = new OpcNodeInfoEnumerator(nodeInfo, OpcBrowseDirection.Forward);

            foreach (var reference in references)
            {
                children.Add(enumerator.CreateNode(nodeInfo, new OpcReferenceDescription(reference)));
            }

            nodeInfo.SetChildrenLoaded(true);

            return new OpcResolvedNodeInfo(nodeInfo, children.OfType<OpcVariableNodeInfo>().ToList());
        }

        #endregion
    }
}
