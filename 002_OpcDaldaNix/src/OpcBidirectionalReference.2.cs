namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a bidirectional reference between a source node and a target node.
    /// </summary>
    public class OpcBidirectionalReference : IOpcNodeReferenceAware {
    }
}
