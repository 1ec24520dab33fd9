namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the possible states of a <see cref="OpcApplication"/>.
    /// </summary>
    public enum OpcApplicationState
    {
        /// <summary>
        /// The <see cref="OpcApplication"/> has been created, but not initialized.
        /// </summary>
        Created,

        /// <summary>
        /// The <see cref="OpcApplication"/> is stopped and all connections are closed.
        /// </summary>
        Inactive,

        /// <summary>
        /// The <see cref="OpcApplication"/> is up and running and serving client requests.
        /// </summary>
        Active,

        /// <summary>
        /// The <see cref="OpcApplication"/> is temporarily stopped, does not allow connections
        /// from new client, but continues to serve the requests of established connections.
        /// </summary>
        Paused
    }
}
