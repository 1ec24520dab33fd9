using Android.Runtime;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents an ExclusiveDeviationAlarmType event instance.
    /// </summary>
    public class OpcExclusiveDeviationAlarm : OpcExclusiveLimitAlarm {

        /// <summary>
        /// Creates a <see cref="OpcExclusiveDeviationAlarm"/> instance.
        /// </summary>
        [Preserve]
        public OpcExclusiveDeviationAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) {
        }

        /// <summary>
        /// Gets the NodeId of the setpoint Variable specified for the 
        /// ExclusiveDeviationAlarmType.
        /// </summary>
        public OpcNodeId SetpointNodeId => this.DataStore.Get<OpcNodeId>("SetpointNode");

    }

}
