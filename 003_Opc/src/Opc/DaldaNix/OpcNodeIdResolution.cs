using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies how the <see cref="OpcNodeId"/> of a
    /// <see cref="OpcNodeInfo"/> should be resolved.
    /// </summary>
    public sealed class OpcNodeIdResolution
    {
        /// <summary>
        /// Both options are on by default, so ids are derived from browse names unless a caller
        /// turns this off.
        /// </summary>
        internal OpcNodeIdResolution()
        {
            ConsiderBrowseName = true;
            InheritParentNamespace = true;
        }

        /// <summary>
        /// Gets or sets whether to consider the <see cref="OpcName"/>
        /// of a node in its node id.
        /// </summary>
        /// <value>
        /// <para>
        /// <c>true</c> to consider the name in the node id; otherwise,
        /// <c>false</c>. The default is <c>true</c>.
        /// </para>
        /// <para>
        /// If enabled, the name of node is considered in the
        /// <seealso cref="OpcNodeInfo.Id"/> if not already specified.
        /// </para>
        /// </value>
        public bool ConsiderBrowseName { get; set; }

        /// <summary>
        /// Gets or sets whether to inherit the namespace from the
        /// <see cref="OpcNodeInfo.Parent"/> of a node.
        /// </summary>
        /// <value>
        /// <para>
        /// <c>true</c> to inherit the namespace from the parent;
        /// otherwise, <c>false</c>. The default is <c>true</c>.
        /// </para>
        /// <para>
        /// The namespace set in the <seealso cref="OpcNodeInfo.Id"/> of
        /// a <see cref="OpcNodeInfo"/> is inherited from the parent.
        /// </para>
        /// </value>
        public bool InheritParentNamespace { get; set; }

        /// <summary>
        /// Works out the id a node will get. Explicit ids are fixed, and a missing id falls back to
        /// the state's own node id. Only when the id is still null may it be built from the browse
        /// name.
        /// </summary>
        internal OpcNodeId Resolve(NodeState state, OpcNodeId id, OpcName name, IOpcNode parent)
        {
            NodeId uaId = state.NodeId;

            // With no id given, the state's id wins. A null state id becomes OpcNodeId.Null so the
            // browse name step still has something to work on.
            if (id == null) {
                id = uaId == null
                    ? OpcNodeId.Null
                    : uaId.AsFixed();
            }
            else if (!id.IsNull && !id.IsPlaceholder) {
                id = id.AsFixed();
            }

            if (ConsiderBrowseName) {
                id = ResolveFromBrowseName(id, name, parent);
            }

            return id;
        }

        static OpcNodeId ResolveFromBrowseName(OpcNodeId id, OpcName name, IOpcNode parent)
        {
            // Resolve the node id by using the browse name; otherwise make
            // it a placeholder node id.
            //
            // see: http://reference.opcfoundation.org/Core/Part4/v105/docs/A.2.4

            if (name != null && id.IsNull && !id.IsFixed && !id.IsPlaceholder)
            {
                if (!OpcName.IsNullOrEmpty(name))
                {
                    // The parent id is used only when it is set. Otherwise the id comes from the
                    // name alone.
                    if (parent == null || parent.Id.IsNull) {
                        id = OpcNodeId.Of(name);
                    } else {
                        id = OpcNodeId.Of(name, parent.Id);
                    }
                }

                // This runs even when the name is empty, so an unnamed node still ends up with a
                // null placeholder rather than a plain null id.
                id = id.AsPlaceholder();
            }

            return id;
        }
    }
}
