/*
 * Maps between the OPC UA standard event and condition type node ids and the OpcEventType
 * enumeration, in both directions. The node ids are held in static readonly fields, converted from
 * the Opc.Ua ObjectTypeIds constants before the class is first used. GetEventType turns a type
 * definition id into an enum value by testing it for equality against each field. GetNodeId does
 * the reverse over the same seventeen pairs. Node classes such as OpcExclusiveDeviationAlarmNode
 * read these fields to supply their default type definition.
 */
namespace Opc.DaldaNix
{
    using Opc.Ua;

    /// <summary>
    /// The standard event types.
    /// </summary>
    public static class OpcEventTypes
    {
        #region Fields
        /// <summary>
        /// The base event type sits at the root of the hierarchy. Each field is an explicit cast of
        /// a UA stack NodeId, so the stored value is an OpcNodeId that the methods below compare
        /// with == against caller-supplied ids.
        /// </summary>
        public static readonly OpcNodeId Event = (OpcNodeId)ObjectTypeIds.BaseEventType;

        /// <summary>
        /// The condition types are grouped by how the standard types derive from one another. This
        /// grouping differs from the order in which GetEventType checks them.
        /// </summary>
        public static readonly OpcNodeId Condition = (OpcNodeId)ObjectTypeIds.ConditionType;
        public static readonly OpcNodeId AcknowledgeableCondition = (OpcNodeId)ObjectTypeIds.AcknowledgeableConditionType;
        public static readonly OpcNodeId DialogCondition = (OpcNodeId)ObjectTypeIds.DialogConditionType;

        /// <summary>
        /// AlarmCondition and the alarm types beneath it in the standard hierarchy.
        /// </summary>
        public static readonly OpcNodeId AlarmCondition = (OpcNodeId)ObjectTypeIds.AlarmConditionType;
        public static readonly OpcNodeId DiscreteAlarm = (OpcNodeId)ObjectTypeIds.DiscreteAlarmType;
        public static readonly OpcNodeId LimitAlarm = (OpcNodeId)ObjectTypeIds.LimitAlarmType;
        public static readonly OpcNodeId OffNormalAlarm = (OpcNodeId)ObjectTypeIds.OffNormalAlarmType;
        public static readonly OpcNodeId TripAlarm = (OpcNodeId)ObjectTypeIds.TripAlarmType;

        /// <summary>
        /// The exclusive and non-exclusive limit alarm branches, each with deviation, level and
        /// rate-of-change subtypes below.
        /// </summary>
        public static readonly OpcNodeId ExclusiveLimitAlarm = (OpcNodeId)ObjectTypeIds.ExclusiveLimitAlarmType;
        public static readonly OpcNodeId NonExclusiveLimitAlarm = (OpcNodeId)ObjectTypeIds.NonExclusiveLimitAlarmType;

        public static readonly OpcNodeId ExclusiveDeviationAlarm = (OpcNodeId)ObjectTypeIds.ExclusiveDeviationAlarmType;
        public static readonly OpcNodeId ExclusiveLevelAlarm = (OpcNodeId)ObjectTypeIds.ExclusiveLevelAlarmType;
        public static readonly OpcNodeId ExclusiveRateOfChangeAlarm = (OpcNodeId)ObjectTypeIds.ExclusiveRateOfChangeAlarmType;

        public static readonly OpcNodeId NonExclusiveDeviationAlarm = (OpcNodeId)ObjectTypeIds.NonExclusiveDeviationAlarmType;
        public static readonly OpcNodeId NonExclusiveLevelAlarm = (OpcNodeId)ObjectTypeIds.NonExclusiveLevelAlarmType;
        public static readonly OpcNodeId NonExclusiveRateOfChangeAlarm = (OpcNodeId)ObjectTypeIds.NonExclusiveRateOfChangeAlarmType;
        #endregion
        #region Methods
        /// <summary>
        /// Gets the <see cref="OpcEventType"/> for specified <see cref="OpcNodeId"/>.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> for the <see cref="OpcEventType"/>.
        /// </param>
        /// <returns>
        /// Gets the <see cref="OpcEventType"/> or <c>null</c>.
        /// </returns>
        public static OpcEventType? GetEventType(OpcNodeId nodeId)
        {
            // A null or empty id has no event type, so the method returns null before comparing it
            // against any field.
            if (OpcNodeId.IsNullOrEmpty(nodeId)) { return null; }

            // Only exact equality counts. An id for a server-defined subtype of, say,
            // ExclusiveLevelAlarm matches no field and falls through to null, because the type
            // hierarchy is not walked. The standard ids are distinct, so the order of these tests
            // does not change the result.
            if (nodeId == Event)
            {
                return OpcEventType.Event;
            }

            if (nodeId == AcknowledgeableCondition)
            {
                return OpcEventType.AcknowledgeableCondition;
            }

            if (nodeId == AlarmCondition)
            {
                return OpcEventType.AlarmCondition;
            }

            if (nodeId == Condition)
            {
                return OpcEventType.Condition;
            }

            if (nodeId == DialogCondition)
            {
                return OpcEventType.DialogCondition;
            }

            if (nodeId == DiscreteAlarm)
            {
                return OpcEventType.DiscreteAlarm;
            }

            if (nodeId == ExclusiveDeviationAlarm)
            {
                return OpcEventType.ExclusiveDeviationAlarm;
            }

            if (nodeId == ExclusiveLevelAlarm)
            {
                return OpcEventType.ExclusiveLevelAlarm;
            }

            if (nodeId == ExclusiveLimitAlarm)
            {
                return OpcEventType.ExclusiveLimitAlarm;
            }

            if (nodeId == ExclusiveRateOfChangeAlarm)
            {
                return OpcEventType.ExclusiveRateOfChangeAlarm;
            }

            if (nodeId == LimitAlarm)
            {
                return OpcEventType.LimitAlarm;
            }

            if (nodeId == NonExclusiveDeviationAlarm)
            {
                return OpcEventType.NonExclusiveDeviationAlarm;
            }

            if (nodeId == NonExclusiveLevelAlarm)
            {
                return OpcEventType.NonExclusiveLevelAlarm;
            }

            if (nodeId == NonExclusiveLimitAlarm)
            {
                return OpcEventType.NonExclusiveLimitAlarm;
            }

            if (nodeId == NonExclusiveRateOfChangeAlarm)
            {
                return OpcEventType.NonExclusiveRateOfChangeAlarm;
            }

            if (nodeId == OffNormalAlarm)
            {
                return OpcEventType.OffNormalAlarm;
            }

            if (nodeId == TripAlarm)
            {
                return OpcEventType.TripAlarm;
            }

            // Reached by any nonempty id that equals none of the seventeen fields, such as a
            // custom event type.
            return null;
        }

        /// <summary>
        /// Reverses GetEventType over the same seventeen pairs. A new event type needs a field plus
        /// a branch both here and in GetEventType, or mapping an id to its type and back no longer
        /// returns the original id.
        /// </summary>
        public static OpcNodeId GetNodeId(OpcEventType type)
        {
            // Compares enum values one by one. The branches mirror GetEventType, so each enum
            // value maps back to the field it came from.
            if (type == OpcEventType.Event)
            {
                return Event;
            }

            if (type == OpcEventType.AcknowledgeableCondition)
            {
                return AcknowledgeableCondition;
            }

            if (type == OpcEventType.AlarmCondition)
            {
                return AlarmCondition;
            }

            if (type == OpcEventType.Condition)
            {
                return Condition;
            }

            if (type == OpcEventType.DialogCondition)
            {
                return DialogCondition;
            }

            if (type == OpcEventType.DiscreteAlarm)
            {
                return DiscreteAlarm;
            }

            if (type == OpcEventType.ExclusiveDeviationAlarm)
            {
                return ExclusiveDeviationAlarm;
            }

            if (type == OpcEventType.ExclusiveLevelAlarm)
            {
                return ExclusiveLevelAlarm;
            }

            if (type == OpcEventType.ExclusiveLimitAlarm)
            {
                return ExclusiveLimitAlarm;
            }

            if (type == OpcEventType.ExclusiveRateOfChangeAlarm)
            {
                return ExclusiveRateOfChangeAlarm;
            }

            if (type == OpcEventType.LimitAlarm)
            {
                return LimitAlarm;
            }

            if (type == OpcEventType.NonExclusiveDeviationAlarm)
            {
                return NonExclusiveDeviationAlarm;
            }

            if (type == OpcEventType.NonExclusiveLevelAlarm)
            {
                return NonExclusiveLevelAlarm;
            }

            if (type == OpcEventType.NonExclusiveLimitAlarm)
            {
                return NonExclusiveLimitAlarm;
            }

            if (type == OpcEventType.NonExclusiveRateOfChangeAlarm)
            {
                return NonExclusiveRateOfChangeAlarm;
            }

            if (type == OpcEventType.OffNormalAlarm)
            {
                return OffNormalAlarm;
            }

            if (type == OpcEventType.TripAlarm)
            {
                return TripAlarm;
            }

            // Any OpcEventType value outside the seventeen handled, such as one cast from an
            // undefined integer, yields null instead of throwing, so callers must check the
            // result.
            return null;
        }
        #endregion
    }
}
