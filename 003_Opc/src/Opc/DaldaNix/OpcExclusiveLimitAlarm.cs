using Android.Runtime;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents an ExclusiveLimitAlarmType event instance.
    /// </summary>
    public class OpcExclusiveLimitAlarm : OpcLimitAlarm {

        /// <summary>
        /// Creates a <see cref="OpcExclusiveLimitAlarm"/> instance.
        /// </summary>
        [Preserve]
        public OpcExclusiveLimitAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) {
        }

    }

}
