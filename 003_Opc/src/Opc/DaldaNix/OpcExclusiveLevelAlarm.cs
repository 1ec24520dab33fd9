using Android.Runtime;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents an ExclusiveLevelAlarmType event instance.
    /// </summary>
    public class OpcExclusiveLevelAlarm : OpcExclusiveLimitAlarm {

        /// <summary>
        /// Creates a <see cref="OpcExclusiveLevelAlarm"/> instance.
        /// </summary>
        [Preserve]
        public OpcExclusiveLevelAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) {
        }

    }

}
