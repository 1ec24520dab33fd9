namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the names the SDK uses to find its own types and the reserved names of nodes.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The name of the assembly of the SDK.
        /// </summary>
        internal const string AssemblyName = "Opc.DaldaNix.Advanced";

        /// <summary>
        /// The prefix of the full names of the node types generated for node sets.
        /// </summary>
        internal const string GeneratedPrefix = "Opc.DaldaNix.Generated.";

        /// <summary>
        /// Provides the browse names of the standard properties of nodes (by the OPC UA specification).
        /// </summary>
        internal static class ReservedProperties
        {
            internal const string InputArguments = "InputArguments";
            internal const string OutputArguments = "OutputArguments";
        }
    }
}
