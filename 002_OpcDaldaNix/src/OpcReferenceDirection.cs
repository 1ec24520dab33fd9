namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the traversal direction of
    /// an reference from one OPC UA address space node to another.
    /// </summary>
    public enum OpcReferenceDirection
    {
        /// <summary>
        /// Specifies that the traversal direction is from a parent node to
        /// a child node.
        /// </summary>
        ParentToChild = 0,

        /// <summary>
        /// Specifies that the traversal direction is from a child node to
        /// a parent node.
        /// </summary>
        ChildToParent = 1,
    }
}
