namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an alarm condition instance with low or high limits.
    /// </summary>
    public class OpcLimitAlarm : OpcAlarmCondition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcLimitAlarm"/> class
        /// using the specified data store.
        /// </summary>
        /// <param name="dataStore">A read-only data store.</param>
        [DataStoreConstructor]
        public OpcLimitAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        {
        }

        /// <summary>
        /// Gets the limit of the HighHigh level.
        /// </summary>
        public double HighHighLimit => DataStore.Get<double>(nameof(HighHighLimit));

        /// <summary>
        /// Gets the limit of the High level.
        /// </summary>
        public double HighLimit => DataStore.Get<double>(nameof(HighLimit));

        /// <summary>
        /// Gets the limit of the Low level.
        /// </summary>
        public double LowLimit => DataStore.Get<double>(nameof(LowLimit));

        /// <summary>
        /// Gets the limit of the LowLow level.
        /// </summary>
        public double LowLowLimit => DataStore.Get<double>(nameof(LowLowLimit));
    }
}
