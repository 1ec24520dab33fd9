using System;
namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Defines options applicable to <see cref="OpcEventFieldSelector"/> when creating
    /// a subscription to OPC UA monitored events.
    /// </summary>
    [Flags]
    public enum OpcEventFieldSelectOptions
        : int
    {
        /// <summary>
        /// No options are specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// The <see cref="OpcEventFieldSelector.EventTypeId"/> of an
        /// <see cref="OpcEventFilterClause"/> is treated as the explicit event
        /// type node identifier when selecting a field. This implies that the
        /// <see cref="OpcEventFieldSelector.EventTypeId"/> will not be taken
        /// into account when determining whether an OPC UA event matches a 
        /// <see cref="OpcEventFilterClause"/> while filtering an OPC UA event
        /// notification.
        /// </summary>
        UseExplicitEventTypeIds = 1
    }
}
