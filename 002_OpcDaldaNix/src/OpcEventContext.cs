using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the context of an event reported by a source node.
    /// </summary>
    public class OpcEventContext : OpcContext
    {
        /// <summary>
        /// Set only by the constructor taking an IOpcNode, so it is null when the context was built
        /// from a node ID alone.
        /// </summary>
        private IOpcNode _sourceNode;
        private OpcNodeId _sourceNodeId;
        private string _sourceName;

        internal OpcEventContext(IOpcApplicationInstance applicationInstance, ISystemContext context)
            : base(context, applicationInstance)
        {
        }

        /// <summary>
        /// Requires a source node ID but allows a null source name.
        /// </summary>
        internal OpcEventContext(IOpcApplicationInstance applicationInstance, ISystemContext context, OpcNodeId sourceNodeId, string sourceName)
            : base(context, applicationInstance)
        {
            // The source node ID is required here, unlike the first constructor, which leaves all
            // source fields null.
            ArgumentGuard.NotNull(sourceNodeId, nameof(sourceNodeId), false);

            _sourceNodeId = sourceNodeId;
            _sourceName = sourceName;
        }

        internal OpcEventContext(IOpcApplicationInstance applicationInstance, ISystemContext context, IOpcNode sourceNode, string sourceName)
            : base(context, applicationInstance)
        {
            ArgumentGuard.NotNull(sourceNode, nameof(sourceNode), false);

            _sourceNode = sourceNode;
            // The ID is copied from the node at construction and does not track later changes to
            // it.
            _sourceNodeId = sourceNode.Id;
            _sourceName = sourceName;
        }

        /// <summary>
        /// Node for which event reporting is enabled. This is usually Server Node.
        /// </summary>
        public IOpcNode SourceNode
            => _sourceNode;

        /// <summary>
        /// Node ID for which event reporting is enabled. This is usually Server Node ID.
        /// </summary>
        public OpcNodeId SourceNodeId
            => _sourceNodeId;

        /// <summary>
        /// Gets the name of the event source.
        /// </summary>
        public string SourceName
            => _sourceName;
    }
}
