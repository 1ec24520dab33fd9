namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The formats of the trace messages the client writes.
    /// </summary>
    internal static class LogMessages
    {
        /// <summary>
        /// {0}: the node id of the data type system.
        /// </summary>
        public const string DataTypeSystemEstablishConnectionFailed_Format
                = "The dictionaries of the data type system {0} could not be browsed.";

        /// <summary>
        /// {0}: the name, {1}: the node id of the dictionary.
        /// </summary>
        public const string DataTypeSystemCreateDictionaryFailed_Format
                = "The data type dictionary {0} ({1}) could not be created.";
    }
}
