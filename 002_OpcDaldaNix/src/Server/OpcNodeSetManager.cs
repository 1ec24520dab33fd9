using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Export;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides a node manager whose nodes are imported from one or more <see cref="OpcNodeSet"/> objects.
    /// </summary>
    public sealed class OpcNodeSetManager : OpcNodeManager
    {
        #region Private Fields

        /// <summary>
        /// Holds the node sets handed to the factory methods, fixed when the manager is built and
        /// returned unchanged by ImportNodes.
        /// </summary>
        private readonly OpcNodeSet[] importedNodes;

        #endregion


        #region Public Members

        /// <summary>
        /// Gets or sets the callback to "implement" a node. This enables extension/implementation of predefined nodes in node sets.
        /// </summary>
        /// 
        /// <value>
        /// A callback to implement nodes.
        /// </value>
        public OpcImplementNodeCallback ImplementNodeCallback { get; set; }

        #endregion


        #region Private Members

        /// <summary>
        /// The first namespace becomes the default namespace of the manager and the rest are passed
        /// as additional namespaces; when the sequence is empty, OpcNamespace.Default is used and
        /// no additional namespaces are passed.
        /// </summary>
        private OpcNodeSetManager(IEnumerable<OpcNamespace> namespaces, IEnumerable<OpcNodeSet> importedNodes)
            : base(namespaces.FirstOrDefault() ?? OpcNamespace.Default, namespaces.Skip(1).ToArray()) {

            // Materialized once so that ImportNodes does not re-run a deferred query, such as the
            // Distinct chain built in Create, on every call.
            this.importedNodes = importedNodes.ToArray();
        }

        #endregion


        #region Public Members

        /// <summary>
        /// Creates an new instance of the <see cref="OpcNodeSetManager"/> class and initializes
        /// its properties with the specified <paramref name="nodeSet"/>.
        /// </summary>
        /// <param name="nodeSet">
        /// The node set from which the node manager will be created.
        /// </param>
        /// <returns>
        /// A newly created instance of the <see cref="OpcNodeSetManager"/> class.
        /// </returns>
        public static OpcNodeSetManager Create(OpcNodeSet nodeSet) {
            ArgumentValidator.a(nodeSet, "nodeSet");

            return new OpcNodeSetManager(nodeSet.Namespaces, new[] { nodeSet });
        }

        /// <summary>
        /// Creates a new instance of the <see cref="OpcNodeSetManager"/> class and initializes
        /// its properties with the specified <paramref name="nodeSet"/> and optional
        /// <paramref name="nodeSets"/>.
        /// </summary>
        /// <param name="nodeSet">
        /// The node set from which the node manager will be created.
        /// </param>
        /// <param name="nodeSets">
        /// Additional node sets that contain types or path node references that refer to other nodes.
        /// </param>
        /// <returns>
        /// A newly created instance of the <see cref="OpcNodeSetManager"/> class.
        /// </returns>
        public static OpcNodeSetManager Create(OpcNodeSet nodeSet, IEnumerable<OpcNodeSet> nodeSets) {
            ArgumentValidator.a(nodeSet, "nodeSet");
            ArgumentValidator.a(nodeSets, "nodeSets", allowNull: true);

            // The primary node set is put first so that its first namespace becomes the default
            // namespace. Distinct drops the primary set if it is repeated in nodeSets, along with
            // any other duplicates by equality.
            nodeSets = new[] { nodeSet }.Concat(nodeSets ?? Enumerable.Empty<OpcNodeSet>()).Distinct();

            // Namespaces are flattened in node-set order and deduplicated, so a namespace shared
            // by several sets is registered only once and keeps its first position.
            var uris = nodeSets
                .SelectMany(set => set.Namespaces, (set, ns) => ns)
                .Distinct();

            return new OpcNodeSetManager(uris, nodeSets);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="OpcNodeSetManager"/> class and initializes
        /// its properties with the specified <paramref name="nodeSet"/> and optional
        /// <paramref name="nodeSets"/>.
        /// </summary>
        /// <param name="nodeSet">
        /// The node set from which the node manager will be created.
        /// </param>
        /// <param name="nodeSets">
        /// Additional node sets that contain types or path node references that refer to other nodes.
        /// </param>
        /// <returns>
        /// A newly created instance of the <see cref="OpcNodeSetManager"/> class.
        /// </returns>
        public static OpcNodeSetManager Create(OpcNodeSet nodeSet, params OpcNodeSet[] nodeSets) {
            // The cast makes the call resolve to the IEnumerable overload instead of calling this
            // params overload again.
            return Create(nodeSet, (IEnumerable<OpcNodeSet>)nodeSets);
        }

        #endregion


        #region Protected Members
        /// <summary>
        /// The callback runs before the base implementation, so it sees the node as it came from
        /// the node set before the base class works on it.
        /// </summary>
        protected internal sealed override void ImplementNode(IOpcNode node) {
            ImplementNodeCallback?.Invoke(SystemContext, node);

            base.ImplementNode(node);
        }

        protected internal sealed override IEnumerable<OpcNodeSet> ImportNodes() => importedNodes;
        #endregion
    }
}
