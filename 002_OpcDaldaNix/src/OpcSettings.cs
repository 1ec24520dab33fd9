namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the settings of the SDK.
    /// </summary>
    internal sealed class OpcSettings
    {
        /// <summary>
        /// Gets the settings in use.
        /// </summary>
        public static OpcSettings Default { get; } = new OpcSettings();

        /// <summary>
        /// Gets or sets the prefix of the namespace of the dictionaries that hold the dynamic
        /// types of a namespace; the index of the namespace is appended to it.
        /// </summary>
        public string DynamicTypesFallbackNamespace { get; set; } = "Opc.DaldaNix.Dynamic";
    }
}
