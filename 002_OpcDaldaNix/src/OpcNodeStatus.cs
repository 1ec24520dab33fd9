namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the status of a node, starting with the status <see cref="OpcStatusCode.Good"/>.
    /// </summary>
    internal sealed class OpcNodeStatus : OpcStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeStatus"/> class for the node specified.
        /// </summary>
        internal OpcNodeStatus(IOpcNode node)
            : base()
        {
            this.Node = node;
        }

        /// <summary>
        /// Gets the node whose status is represented.
        /// </summary>
        internal IOpcNode Node { get; }
    }
}
