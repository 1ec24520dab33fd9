namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different kinds of type
    /// categories, such as objects and variables.
    /// </summary>
    public enum OpcTypeCategory
    {
        /// <summary>
        /// The type category uses the OPC UA object type.
        /// </summary>
        ObjectType = 0,

        /// <summary>
        /// The type category uses the OPC UA variable type.
        /// </summary>
        VariableType = 1,

        /// <summary>
        /// The type category uses the OPC UA data type.
        /// </summary>
        DataType = 2,
    }
}
