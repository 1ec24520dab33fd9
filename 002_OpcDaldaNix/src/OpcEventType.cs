namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the standard event types.
    /// </summary>
    public enum OpcEventType
    {
        /// <summary>
        /// The Event type.
        /// </summary>
        Event = 0,
        /// <summary>
        /// The Condition type.
        /// </summary>
        Condition = 1,
        /// <summary>
        /// The AcknowledgeableCondition type.
        /// </summary>
        AcknowledgeableCondition = 2,
        /// <summary>
        /// The DialogCondition type.
        /// </summary>
        DialogCondition = 3,
        /// <summary>
        /// The AlarmCondition type.
        /// </summary>
        AlarmCondition = 4,
        /// <summary>
        /// The DiscreteAlarm type.
        /// </summary>
        DiscreteAlarm = 5,
        /// <summary>
        /// The LimitAlarm type.
        /// </summary>
        LimitAlarm = 6,
        /// <summary>
        /// The OffNormalAlarm type.
        /// </summary>
        OffNormalAlarm = 7,
        /// <summary>
        /// The TripAlarm type.
        /// </summary>
        TripAlarm = 8,
        /// <summary>
        /// The ExclusiveLimitAlarm type.
        /// </summary>
        ExclusiveLimitAlarm = 9,
        /// <summary>
        /// The NonExclusiveLimitAlarm type.
        /// </summary>
        NonExclusiveLimitAlarm = 10,
        /// <summary>
        /// The ExclusiveDeviationAlarm type.
        /// </summary>
        ExclusiveDeviationAlarm = 11,
        /// <summary>
        /// The ExclusiveLevelAlarm type.
        /// </summary>
        ExclusiveLevelAlarm = 12,
        /// <summary>
        /// The ExclusiveRateOfChangeAlarm type.
        /// </summary>
        ExclusiveRateOfChangeAlarm = 13,
        /// <summary>
        /// The NonExclusiveDeviationAlarm type.
        /// </summary>
        NonExclusiveDeviationAlarm = 14,
        /// <summary>
        /// The NonExclusiveLevelAlarm type.
        /// </summary>
        NonExclusiveLevelAlarm = 15,
        /// <summary>
        /// The NonExclusiveRateOfChangeAlarm type.
        /// </summary>
        NonExclusiveRateOfChangeAlarm = 16
    }
}
