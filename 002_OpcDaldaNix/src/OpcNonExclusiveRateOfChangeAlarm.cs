using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a description of a non-exclusive rate of changed alarm.
    /// </summary>
    public class OpcNonExclusiveRateOfChangeAlarm : OpcNonExclusiveLimitAlarm
    {
        /// <inheritdoc/>
        /// <exception cref="ArgumentNullException"><i>dataStore</i> is <c>null</c>.</exception>
        [DataStoreConstructor]
        public OpcNonExclusiveRateOfChangeAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        { }
    }
}
