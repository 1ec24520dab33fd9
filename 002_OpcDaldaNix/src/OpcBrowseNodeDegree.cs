namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies how far a browse reaches beside and below its start node.
    /// </summary>
    public enum OpcBrowseNodeDegree
    {
        /// <summary>
        /// Only the start node is browsed.
        /// </summary>
        Source = 0,
        /// <summary>
        /// The start node and its siblings are browsed.
        /// </summary>
        Sibling = 1,
        /// <summary>
        /// All nodes of the generation of the start node are browsed.
        /// </summary>
        Generation = 2,
        /// <summary>
        /// The start node and its children are browsed.
        /// </summary>
        OneLevel = 3,
        /// <summary>
        /// The descendants of the start node are browsed.
        /// </summary>
        Descendants = 4,
        /// <summary>
        /// The whole tree below the start node is browsed.
        /// </summary>
        Tree = 5,
        /// <summary>
        /// All nodes reachable from the start node are browsed.
        /// </summary>
        All = 6,
        /// <summary>
        /// The nodes aggregated by the start node are browsed.
        /// </summary>
        Aggregated = 7
    }
}
