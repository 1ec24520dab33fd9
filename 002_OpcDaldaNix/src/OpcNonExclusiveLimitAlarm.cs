using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a description of a non-exclusive limit alarm.
    /// </summary>
    public class OpcNonExclusiveLimitAlarm : OpcLimitAlarm
    {
        /// <inheritdoc/>
        /// <exception cref="ArgumentNullException"><i>dataStore</i> is <c>null</c>.</exception>
        [DataStoreConstructor]
        public OpcNonExclusiveLimitAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        { }

        #region Public Properties

        /// <summary>
        /// Gets a Boolean value indicating whether the state of the high high
        /// limit alarm is high.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the state of the high high
        /// limit alarm is high.
        /// </value>
        /// <exception cref="NullReferenceException">The <see cref="OpcNode"/> that owns this data store
        /// or any related object is currently not configured.</exception>
        /// <exception cref="ArgumentException"><i>name</i> is <c>null</c> or empty.</exception>
        /// <exception cref="InvalidOperationException">An unexpected error occurred.</exception>
        /// <exception cref="KeyNotFoundException">The specified key was not found.</exception>
        public Boolean IsHighHigh => this.DataStore.Get<Boolean>(OpcAttribute.Value, "HighHighState", "Id");

        /// <summary>
        /// Gets a Boolean value indicating whether the state of the high
        /// limit alarm is high.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the state of the high
        /// limit alarm is high.
        /// </value>
        /// <exception cref="NullReferenceException">The <see cref="OpcNode"/> that owns this data store
        /// or any related object is currently not configured.</exception>
        /// <exception cref="ArgumentException"><i>name</i> is <c>null</c> or empty.</exception>
        /// <exception cref="InvalidOperationException">An unexpected error occurred.</exception>
        /// <exception cref="KeyNotFoundException">The specified key was not found.</exception>
        public Boolean IsHigh => this.DataStore.Get<Boolean>(OpcAttribute.Value, "HighState", "Id");

        /// <summary>
        /// Gets a Boolean value indicating whether the state of the low low
        /// limit alarm is low.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the state of the low low
        /// limit alarm is low.
        /// </value>
        /// <exception cref="NullReferenceException">The <see cref="OpcNode"/> that owns this data store
        /// or any related object is currently not configured.</exception>
        /// <exception cref="ArgumentException"><i>name</i> is <c>null</c> or empty.</exception>
        /// <exception cref="InvalidOperationException">An unexpected error occurred.</exception>
        /// <exception cref="KeyNotFoundException">The specified key was not found.</exception>
        public Boolean IsLowLow => this.DataStore.Get<Boolean>(OpcAttribute.Value, "LowLowState", "Id");

        /// <summary>
        /// Gets a Boolean value indicating whether the state of the low
        /// limit alarm is low.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the state of the low
        /// limit alarm is low.
        /// </value>
        /// <exception cref="NullReferenceException">The <see cref="OpcNode"/> that owns this data store
        /// or any related object is currently not configured.</exception>
        /// <exception cref="ArgumentException"><i>name</i> is <c>null</c> or empty.</exception>
        /// <exception cref="InvalidOperationException">An unexpected error occurred.</exception>
        /// <exception cref="KeyNotFoundException">The specified key was not found.</exception>
        public Boolean IsLow => this.DataStore.Get<Boolean>(OpcAttribute.Value, "LowState", "Id");

        #endregion
    }
}
