using Android.Runtime;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents an alarm which is in alarm if the rate of change can be applied.
    /// </summary>
    public class OpcNonExclusiveRateOfChangeAlarm: OpcNonExclusiveLimitAlarm {

        /// <summary>Initializes a new instance of the <see cref="OpcNonExclusiveRateOfChangeAlarm"/> class.</summary>
        /// <param name="dataStore">The node data store to get the node information and other associated values from.</param>
        [Preserve]
        public OpcNonExclusiveRateOfChangeAlarm(IOpcReadOnlyNodeDataStore dataStore) : base(dataStore) { }
    }
}
