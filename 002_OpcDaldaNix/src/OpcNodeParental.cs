using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify attribute and reference types.
    /// </summary>
    [Flags]
    public enum OpcNodeParental
    {
        /// <summary>
        /// The OPC UA address space node is neither an attribute nor a reference.
        /// </summary>
        None = 0,

        /// <summary>
        /// The OPC UA address space node is an attribute.
        /// </summary>
        Attribute = 1,

        /// <summary>
        /// The OPC UA address space node is a reference.
        /// </summary>
        Reference = 2,

        /// <summary>
        /// The parent is exported as the stack's defaults choose.
        /// </summary>
        Automatic = 4,
    }
}
