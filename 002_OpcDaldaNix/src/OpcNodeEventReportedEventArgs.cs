namespace Opc.DaldaNix
{
    /// <summary>
    /// Encapsulates an event arguments for the event reported event.
    /// </summary>
    public class OpcNodeEventReportedEventArgs : OpcNodeEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeEventReportedEventArgs"/>.
        /// </summary>
        /// <param name="eventData">
        /// The event data.
        /// </param>
        public OpcNodeEventReportedEventArgs(OpcEvent eventData)
        {
            // The event is checked before it is stored. Event is get-only and is assigned only
            // here.
            Guard.NotNull(eventData, MC.Q(""), false);

            this.Event = eventData;
        }

        /// <summary>
        /// Gets the event data.
        /// </summary>
        /// <value>
        /// The event data.
        /// </value>
        public OpcEvent Event { get; }
    }
}
