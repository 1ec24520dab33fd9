using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a description of a non-exclusive deviation alarm.
    /// </summary>
    public class OpcNonExclusiveDeviationAlarm : OpcNonExclusiveLimitAlarm
    {
        /// <inheritdoc/>
        /// <exception cref="ArgumentNullException"><i>dataStore</i> is <c>null</c>.</exception>
        [DataStoreConstructor]
        public OpcNonExclusiveDeviationAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        { }

        #region Public Properties

        /// <summary>
        /// Gets the id of the setpoint node.
        /// </summary>
        /// <value>
        /// The id of the setpoint node.
        /// </value>
        /// <exception cref="NullReferenceException">The <see cref="OpcNode"/> that owns this data store
        /// or any related object is currently not configured.</exception>
        /// <exception cref="ArgumentException"><i>name</i> is <c>null</c> or empty.</exception>
        /// <exception cref="InvalidOperationException">An unexpected error occurred.</exception>
        /// <exception cref="KeyNotFoundException">The specified key was not found.</exception>
        public OpcNodeId SetpointNodeId => this.DataStore.Get<OpcNodeId>("SetpointNode");

        #endregion
    }
}
