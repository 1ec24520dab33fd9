using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different categories of OPC
    /// UA address space nodes.
    /// </summary>
    [Flags]
    public enum OpcNodeCategory
    {
        /// <summary>
        /// The category is unspecified.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// The category is an object node.
        /// </summary>
        Object = 1 << 0,

        /// <summary>
        /// The category is a variable node.
        /// </summary>
        Variable = 1 << 1,

        /// <summary>
        /// The category is a method node.
        /// </summary>
        Method = 1 << 2,

        /// <summary>
        /// The category is an object type node.
        /// </summary>
        ObjectType = 1 << 3,

        /// <summary>
        /// The category is a variable type node.
        /// </summary>
        VariableType = 1 << 4,

        /// <summary>
        /// The category is a reference type node.
        /// </summary>
        ReferenceType = 1 << 5,

        /// <summary>
        /// The category is a data type node.
        /// </summary>
        DataType = 1 << 6,

        /// <summary>
        /// The category is a view node.
        /// </summary>
        View = 1 << 7,
    }
}
