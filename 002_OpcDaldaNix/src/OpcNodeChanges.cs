using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify changes made to an OPC UA address
    /// space node and its subnodes. 
    /// </summary>
    /// <remarks>
    /// Changes to an OPC UA address space node and its subnodes are notified using
    /// the event <see cref="OpcNodeChangesEventHandler"/> and their associated event
    /// arguments <see cref="OpcNodeChangesEventArgs"/>.
    /// </remarks>
    [Flags]
    public enum OpcNodeChanges
    {
        /// <summary>
        /// The node did not change.
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// The node children changed, meaning children (sub-nodes), such as
        /// properties or methods, were added, removed or replaced.
        /// </summary>
        Children = 0x0001,

        /// <summary>
        /// The node references changed, meaning references to a parent node,
        /// such as the type definition node were changed.
        /// </summary>
        References = 0x0002,

        /// <summary>
        /// The node value changed.
        /// </summary>
        Value = 0x0004,

        /// <summary>
        /// The node non-value changed, meaning attribute values, such as the
        /// display or the browse name were changed.
        /// </summary>
        NonValue = 0x0008,

        /// <summary>
        /// The node and its subnodes were deleted.
        /// </summary>
        Deleted = 0x0010
    }
}
