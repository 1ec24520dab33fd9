namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the names of conditions.
    /// </summary>
    internal static class Condition
    {
        /// <summary>
        /// Provides the browse names of the children of condition and alarm nodes (by the OPC UA specification).
        /// </summary>
        internal static class Particle
        {
            internal const string ActiveState = "ActiveState";
            internal const string Id = "Id";
            internal const string InputNode = "InputNode";
            internal const string MaxTimeShelved = "MaxTimeShelved";
            internal const string SuppressedOrShelved = "SuppressedOrShelved";
            internal const string SuppressedState = "SuppressedState";
        }
    }
}
