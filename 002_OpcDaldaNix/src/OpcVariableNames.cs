namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the browse names of standard variables, as the OPC UA specification gives them.
    /// </summary>
    internal static partial class OpcVariableNames
    {
        #region Constants

        /// <summary>
        /// The NamespaceUri property of a data type dictionary (Part 5, 5.3.2).
        /// </summary>
        public const string NamespaceUri = "NamespaceUri";

        /// <summary>
        /// The OPC Binary type system node (i=93, Part 3, 5.8.3).
        /// </summary>
        public const string OpcBinarySchemaTypeSystem = "OPC Binary";

        #endregion
    }
}
