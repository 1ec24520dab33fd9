namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the different monitoring modes used when creating a monitored
    /// items or subscriptions.
    /// </summary>
    public enum OpcMonitoringMode
    {
        /// <summary>
        /// The monitoring mode defines that the monitored item or subscription is
        /// disable and will not send any notifications or sample data changes.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// The monitoring mode defines that data changes are only sampled and queued
        /// and will be not be reported.
        /// </summary>
        Sampling = 1,

        /// <summary>
        /// The monitoring mode defines that data changes are sampled, queued and reported
        /// to subscribed clients.
        /// </summary>
        Reporting = 2
    }
}
