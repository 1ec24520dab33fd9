using Android.Runtime;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA alarm object that specializes the basic form of a
    /// condition to represent the notion of an alarm.
    /// </summary>
    public class OpcAlarmCondition :
        OpcAcknowledgeableCondition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmCondition"/> class.
        /// </summary>
        /// <param name="dataStore">
        /// The data store that provides the data of the alarm node.
        /// </param>
        [Preserve]
        public OpcAlarmCondition(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) { }

        /// <summary>
        /// Gets a value indicating whether the alarm is active.
        /// </summary>
        public bool IsActive => 
            DataStore.Get<bool>(OpcAttribute.Value, "ActiveState", "Id");

        /// <summary>
        /// Gets a value indicating whether the alarm is suppressed.
        /// </summary>
        public bool IsSuppressed => 
            DataStore.Get<bool>(OpcAttribute.Value, "SuppressedState", "Id");

        /// <summary>
        /// Gets a value indicating whether the alarm is suppressed or shelved.
        /// </summary>
        public bool IsSuppressedOrShelved =>
            DataStore.Get<bool>("SuppressedOrShelved");

        /// <summary>
        /// Gets the input node identifier.
        /// </summary>
        public OpcNodeId InputNodeId =>
            DataStore.Get<OpcNodeId>("InputNode");

        /// <summary>
        /// Gets the max time shelved.
        /// </summary>
        public double MaxTimeShelved =>
            DataStore.Get<double>("MaxTimeShelved");
    }
}
