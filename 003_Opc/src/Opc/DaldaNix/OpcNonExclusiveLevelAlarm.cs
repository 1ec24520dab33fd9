using Android.Runtime;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a non-exclusive level alarm.
    /// </summary>
    public class OpcNonExclusiveLevelAlarm : OpcNonExclusiveLimitAlarm {

        /// <summary>Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarm"/> class.</summary>
        /// <param name="dataStore">The node data store to get the node information and other associated values from.</param>
        [Preserve]
        public OpcNonExclusiveLevelAlarm(IOpcReadOnlyNodeDataStore dataStore) : base(dataStore) { }


        /// <summary>Gets the identifier of the setpoint node.</summary>
        public OpcNodeId SetpointNodeId => 
            DataStore.Get<OpcNodeId>("SetpointNode");
    }
}
