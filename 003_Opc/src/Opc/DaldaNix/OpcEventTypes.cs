using Opc.Ua;

namespace Opc.DaldaNix {

    /// <summary>
    /// Defines well-known OPC UA event types.
    /// </summary>
    public static class OpcEventTypes {

        /// <summary>
        /// The base node ID for the event type node.
        /// </summary>
        public static readonly OpcNodeId Event = (OpcNodeId)ObjectTypeIds.BaseEventType;

        /// <summary>
        /// The type ID for the Condition type.
        /// </summary>
        public static readonly OpcNodeId Condition = (OpcNodeId)ObjectTypeIds.ConditionType;

        /// <summary>
        /// The type ID for the AcknowledgeableCondition type.
        /// </summary>
        public static readonly OpcNodeId AcknowledgeableCondition = (OpcNodeId)ObjectTypeIds.AcknowledgeableConditionType;

        /// <summary>
        /// The type ID for the DialogCondition type.
        /// </summary>
        public static readonly OpcNodeId DialogCondition = (OpcNodeId)ObjectTypeIds.DialogConditionType;

        /// <summary>
        /// The type ID for the AlarmCondition type.
        /// </summary>
        public static readonly OpcNodeId AlarmCondition = (OpcNodeId)ObjectTypeIds.AlarmConditionType;

        /// <summary>
        /// The type ID for the DiscreteAlarm type.
        /// </summary>
        public static readonly OpcNodeId DiscreteAlarm = (OpcNodeId)ObjectTypeIds.DiscreteAlarmType;

        /// <summary>
        /// The type ID for the LimitAlarm type.
        /// </summary>
        public static readonly OpcNodeId LimitAlarm = (OpcNodeId)ObjectTypeIds.LimitAlarmType;

        /// <summary>
        /// The type ID for the OffNormalAlarm type.
        /// </summary>
        public static readonly OpcNodeId OffNormalAlarm = (OpcNodeId)ObjectTypeIds.OffNormalAlarmType;

        /// <summary>
        /// The type ID for the TripAlarm type.
        /// </summary>
        public static readonly OpcNodeId TripAlarm = (OpcNodeId)ObjectTypeIds.TripAlarmType;

        /// <summary>
        /// The type ID for the ExclusiveLimitAlarm type.
        /// </summary>
        public static readonly OpcNodeId ExclusiveLimitAlarm = (OpcNodeId)ObjectTypeIds.ExclusiveLimitAlarmType;

        /// <summary>
        /// The type ID for the NonExclusiveLimitAlarm type.
        /// </summary>
        public static readonly OpcNodeId NonExclusiveLimitAlarm = (OpcNodeId)ObjectTypeIds.NonExclusiveLimitAlarmType;

        /// <summary>
        /// The type ID for the ExclusiveDeviationAlarm type.
        /// </summary>
        public static readonly OpcNodeId ExclusiveDeviationAlarm = (OpcNodeId)ObjectTypeIds.ExclusiveDeviationAlarmType;

        /// <summary>
        /// The type ID for the ExclusiveLevelAlarm type.
        /// </summary>
        public static readonly OpcNodeId ExclusiveLevelAlarm = (OpcNodeId)ObjectTypeIds.ExclusiveLevelAlarmType;

        /// <summary>
        /// The type ID for the ExclusiveRateOfChangeAlarm type.
        /// </summary>
        public static readonly OpcNodeId ExclusiveRateOfChangeAlarm = (OpcNodeId)ObjectTypeIds.ExclusiveRateOfChangeAlarmType;

        /// <summary>
        /// The type ID for the NonExclusiveDeviationAlarm type.
        /// </summary>
        public static readonly OpcNodeId NonExclusiveDeviationAlarm = (OpcNodeId)ObjectTypeIds.NonExclusiveDeviationAlarmType;

        /// <summary>
        /// The type ID for the NonExclusiveLevelAlarm type.
        /// </summary>
        public static readonly OpcNodeId NonExclusiveLevelAlarm = (OpcNodeId)ObjectTypeIds.NonExclusiveLevelAlarmType;

        /// <summary>
        /// The type ID for the NonExclusiveRateOfChangeAlarm type.
        /// </summary>
        public static readonly OpcNodeId NonExclusiveRateOfChangeAlarm = (OpcNodeId)ObjectTypeIds.NonExclusiveRateOfChangeAlarmType;

        /// <summary>
        /// Gets an event type value from a node ID.
        /// </summary>
        public static OpcEventType? GetEventType(OpcNodeId nodeId) {
            // Null check
            if (OpcNodeId.IsNullOrEmpty(nodeId)) {
                // A null or empty node ID maps to no event type rather than to the base Event
                // type, so callers must handle a null result as well as an unknown ID.
                return null;
            }
            else if (nodeId == Event) {
                // Every comparison is against an exact node ID; a subtype of a listed type that is
                // not itself listed falls through to null, not to its nearest base type.
                return OpcEventType.Event;
            }
            else if (nodeId == AcknowledgeableCondition) {
                // The branch order does not matter for correctness because each static field holds
                // a distinct standard type ID, so at most one branch can match.
                return OpcEventType.AcknowledgeableCondition;
            }
            else if (nodeId == AlarmCondition) {
                return OpcEventType.AlarmCondition;
            }
            else if (nodeId == Condition) {
                return OpcEventType.Condition;
            }
            else if (nodeId == DialogCondition) {
                return OpcEventType.DialogCondition;
            }
            else if (nodeId == DiscreteAlarm) {
                return OpcEventType.DiscreteAlarm;
            }
            else if (nodeId == ExclusiveDeviationAlarm) {
                return OpcEventType.ExclusiveDeviationAlarm;
            }
            else if (nodeId == ExclusiveLevelAlarm) {
                return OpcEventType.ExclusiveLevelAlarm;
            }
            else if (nodeId == ExclusiveLimitAlarm) {
                return OpcEventType.ExclusiveLimitAlarm;
            }
            else if (nodeId == ExclusiveRateOfChangeAlarm) {
                return OpcEventType.ExclusiveRateOfChangeAlarm;
            }
            else if (nodeId == LimitAlarm) {
                return OpcEventType.LimitAlarm;
            }
            else if (nodeId == NonExclusiveDeviationAlarm) {
                return OpcEventType.NonExclusiveDeviationAlarm;
            }
            else if (nodeId == NonExclusiveLevelAlarm) {
                return OpcEventType.NonExclusiveLevelAlarm;
            }
            else if (nodeId == NonExclusiveLimitAlarm) {
                return OpcEventType.NonExclusiveLimitAlarm;
            }
            else if (nodeId == NonExclusiveRateOfChangeAlarm) {
                return OpcEventType.NonExclusiveRateOfChangeAlarm;
            }
            else if (nodeId == OffNormalAlarm) {
                return OpcEventType.OffNormalAlarm;
            }
            else if (nodeId == TripAlarm) {
                // A type added to the static fields must be added here and in GetNodeId as well,
                // or the two lookups stop being inverses of each other.
                return OpcEventType.TripAlarm;
            }
            // Event type unknown
            return null;
        }

        /// <summary>
        /// Gets a node ID from an event type value.
        /// </summary>
        public static OpcNodeId GetNodeId(OpcEventType type) {
            // This switch is the inverse of GetEventType: for every listed enum value,
            // GetEventType(GetNodeId(x)) returns x again.
            switch (type) {
                case OpcEventType.Event: return Event;
                case OpcEventType.AcknowledgeableCondition: return AcknowledgeableCondition;
                case OpcEventType.AlarmCondition: return AlarmCondition;
                case OpcEventType.Condition: return Condition;
                case OpcEventType.DialogCondition: return DialogCondition;
                case OpcEventType.DiscreteAlarm: return DiscreteAlarm;
                case OpcEventType.ExclusiveDeviationAlarm: return ExclusiveDeviationAlarm;
                case OpcEventType.ExclusiveLevelAlarm: return ExclusiveLevelAlarm;
                case OpcEventType.ExclusiveLimitAlarm: return ExclusiveLimitAlarm;
                case OpcEventType.ExclusiveRateOfChangeAlarm: return ExclusiveRateOfChangeAlarm;
                case OpcEventType.LimitAlarm: return LimitAlarm;
                case OpcEventType.NonExclusiveDeviationAlarm: return NonExclusiveDeviationAlarm;
                case OpcEventType.NonExclusiveLevelAlarm: return NonExclusiveLevelAlarm;
                case OpcEventType.NonExclusiveLimitAlarm: return NonExclusiveLimitAlarm;
                case OpcEventType.NonExclusiveRateOfChangeAlarm: return NonExclusiveRateOfChangeAlarm;
                case OpcEventType.OffNormalAlarm: return OffNormalAlarm;
                case OpcEventType.TripAlarm: return TripAlarm;
                // An enum value with no matching case, including a value cast from an out-of-range
                // integer, yields a null node ID instead of throwing.
                default: return null;
            }
        }

    }

}
