using Android.Runtime;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents an ExclusiveRateOfChangeAlarmType event instance.
    /// </summary>
    public class OpcExclusiveRateOfChangeAlarm : OpcExclusiveLimitAlarm {

        /// <summary>
        /// Creates a <see cref="OpcExclusiveRateOfChangeAlarm"/> instance.
        /// </summary>
        [Preserve]
        public OpcExclusiveRateOfChangeAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) {
        }

    }

}
