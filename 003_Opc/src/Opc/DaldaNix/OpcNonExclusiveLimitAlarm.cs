using Android.Runtime;

namespace Opc.DaldaNix {
    using static OpcAttribute;

    /// <summary>
    /// Represents a non-exclusive alarm that has multiple sub-states for the limit state.
    /// </summary>
    public class OpcNonExclusiveLimitAlarm : OpcLimitAlarm {

        /// <summary>Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarm"/> class.</summary>
        /// <param name="dataStore">The node data store to get the node information and other associated values from.</param>
        [Preserve]
        public OpcNonExclusiveLimitAlarm(IOpcReadOnlyNodeDataStore dataStore) : base(dataStore) { }


        /// <summary>Gets a value indicating whether the alarm is in high-high limit alarm.</summary>
        public bool IsHighHigh => 
            DataStore.Get<bool>(Value, new OpcName[] { "HighHighState", "Id" });

        /// <summary>Gets a value indicating whether the alarm is in high limit alarm.</summary>
        public bool IsHigh => 
            DataStore.Get<bool>(Value, new OpcName[] { "HighState", "Id" });

        /// <summary>Gets a value indicating whether the alarm is in low-low limit alarm.</summary>
        public bool IsLowLow => 
            DataStore.Get<bool>(Value, new OpcName[] { "LowLowState", "Id" });

        /// <summary>Gets a value indicating whether the alarm is in low limit alarm.</summary>
        public bool IsLow =>
            DataStore.Get<bool>(Value, new OpcName[] { "LowState", "Id" });
    }
}
