namespace Opc.DaldaNix.Server {
    using Opc.Ua;

    /// <summary>
    /// Diagnostics information for a subscription in the server.
    /// </summary>
    public class OpcSubscriptionDiagnostics : IOpcContainer<SubscriptionDiagnosticsDataType>, IOpcContainer {
        /// <summary>
        /// Every property reads this live stack record on each call and keeps no cached copy.
        /// </summary>
        private readonly SubscriptionDiagnosticsDataType diagnostics;

        /// <summary>
        /// Internal because only OpcSubscription creates this wrapper, from the stack
        /// subscription's Diagnostics.
        /// </summary>
        internal OpcSubscriptionDiagnostics(SubscriptionDiagnosticsDataType diagnostics) {
            ArgumentValidator.Ensure(diagnostics, "diagnostics", false);

            this.diagnostics = diagnostics;
        }

        SubscriptionDiagnosticsDataType IOpcContainer<SubscriptionDiagnosticsDataType>.Content {
            get { return diagnostics; }
        }

        object IOpcContainer.Content {
            get { return diagnostics; }
        }

        /// <summary>
        /// Gets the current maximum keep-alive count.
        /// </summary>
        public int CurrentKeepAliveCount { get { return ensureValid(diagnostics.CurrentKeepAliveCount); } }

        /// <summary>
        /// Gets the current maximum lifetime count.
        /// </summary>
        public int CurrentLifetimeCount { get { return ensureValid(diagnostics.CurrentLifetimeCount); } }

        /// <summary>
        /// Gets the notifications sent that explicitly contained one more data change.
        /// </summary>
        public int DataChangeNotificationsCount { get { return ensureValid(diagnostics.DataChangeNotificationsCount); } }

        /// <summary>
        /// Gets the number of times publishing was disabled.
        /// </summary>
        public int DisableCount { get { return ensureValid(diagnostics.DisableCount); } }

        /// <summary>
        /// Gets the number of <see cref="OpcMonitoredItem"/>s that are currently disabled.
        /// </summary>
        public int DisabledMonitoredItemCount { get { return ensureValid(diagnostics.DisabledMonitoredItemCount); } }

        /// <summary>
        /// Gets the number of notifications messages have been discarded due to timeout.
        /// </summary>
        public int DiscardedMessageCount { get { return ensureValid(diagnostics.DiscardedMessageCount); } }

        /// <summary>
        /// Gets the number of times publishing was enabled.
        /// </summary>
        public int EnableCount { get { return ensureValid(diagnostics.EnableCount); } }

        /// <summary>
        /// Gets the notifications sent that explicitly contained one or more events.
        /// </summary>
        public int EventNotificationsCount { get { return ensureValid(diagnostics.EventNotificationsCount); } }

        /// <summary>
        /// Gets the number of times the event queue overflowed and removed non-signalled events in the queue.
        /// </summary>
        public int EventQueueOverFlowCount { get { return ensureValid(diagnostics.EventQueueOverFlowCount); } }

        /// <summary>
        /// Gets the number of Publish requests that arrived too late (the specified notification message was already acknowledged).
        /// </summary>
        public int LatePublishRequestCount { get { return ensureValid(diagnostics.LatePublishRequestCount); } }

        /// <summary>
        /// Gets the maximum keep-alive count for this subscription.
        /// </summary>
        public int MaxKeepAliveCount { get { return ensureValid(diagnostics.MaxKeepAliveCount); } }

        /// <summary>
        /// Gets the maximum lifetime count for this subscription.
        /// </summary>
        public int MaxLifetimeCount { get { return ensureValid(diagnostics.MaxLifetimeCount); } }

        /// <summary>
        /// Gets the maximum number of notifications per publish request.
        /// </summary>
        public int MaxNotificationsPerPublish { get { return ensureValid(diagnostics.MaxNotificationsPerPublish); } }

        /// <summary>
        /// Gets the number of times the subscription was modified by the client.
        /// </summary>
        public int ModifyCount { get { return ensureValid(diagnostics.ModifyCount); } }

        /// <summary>
        /// Gets the number of monitored items assigned to the subscription.
        /// </summary>
        public int MonitoredItemCount { get { return ensureValid(diagnostics.MonitoredItemCount); } }

        /// <summary>
        /// Gets the number of times a monitored item queue overflowed. When this occurs the oldest items are discarded.
        /// </summary>
        public int MonitoringQueueOverflowCount { get { return ensureValid(diagnostics.MonitoringQueueOverflowCount); } }

        /// <summary>
        /// Gets the next sequence number assigned to Publish response.
        /// </summary>
        public int NextSequenceNumber { get { return ensureValid(diagnostics.NextSequenceNumber); } }

        /// <summary>
        /// Gets the number of notification messages that have been sent.
        /// </summary>
        public int NotificationsCount { get { return ensureValid(diagnostics.NotificationsCount); } }

        /// <summary>
        /// Gets the number of Publish requests currently queued.
        /// </summary>
        public int PublishRequestCount { get { return ensureValid(diagnostics.PublishRequestCount); } }

        /// <summary>
        /// Gets the number of Republish requests for which the notification message was found.
        /// </summary>
        public int RepublishMessageCount { get { return ensureValid(diagnostics.RepublishMessageCount); } }

        /// <summary>
        /// Gets the number of Republish requests have been received.
        /// </summary>
        public int RepublishMessageRequestCount { get { return ensureValid(diagnostics.RepublishMessageRequestCount); } }

        /// <summary>
        /// Gets the number of Republish requests for which the notification message were not available.
        /// </summary>
        public int RepublishRequestCount { get { return ensureValid(diagnostics.RepublishRequestCount); } }

        /// <summary>
        /// Gets the number of TransferSubscription services that resulted
        /// in the subscription being transferred to a different client.
        /// </summary>
        public int TransferredToAlternativeClientsCount { get { return ensureValid(diagnostics.TransferredToAltClientCount); } }

        /// <summary>
        /// Gets the number of TransferSubscription services that resulted
        /// in the subscription being transferred to the same client.
        /// </summary>
        public int TransferredToSameClientCount { get { return ensureValid(diagnostics.TransferredToSameClientCount); } }

        /// <summary>
        /// Gets the number of times the TransferSubscription service has been used to transfer the subscription.
        /// </summary>
        public int TransferRequestCount { get { return ensureValid(diagnostics.TransferRequestCount); } }

        /// <summary>
        /// Gets the number of notification messages that are waiting for acknowledgement.
        /// </summary>
        public int UnacknowledgedMessageCount { get { return ensureValid(diagnostics.UnacknowledgedMessageCount); } }

        /// <summary>
        /// Maps the stack's unsigned counters onto int. uint.MaxValue becomes 0. Any other value
        /// above int.MaxValue wraps negative in the unchecked cast, and the modulo does not turn it
        /// back positive. For example, 3000000000 casts to -1294967296, and that value modulo
        /// int.MaxValue is still -1294967296.
        /// </summary>
        private int ensureValid(uint value) {
            if (value == uint.MaxValue) {
                return 0;
            }

            // For values up to int.MaxValue - 1 the result is the value itself. int.MaxValue
            // exactly gives 0.
            return ((int)value % int.MaxValue);
        }
    }
}
