using System;
using System.ComponentModel;
using System.Diagnostics;
using Ua = Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents diagnostics of an OPC server.
    /// </summary>
    public class OpcServerDiagnostics : IOpcContainer<Ua.ServerDiagnosticsSummaryDataType>, IOpcContainer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly Func<Ua.ServerDiagnosticsSummaryDataType> _contentGetter;

        /// <summary>
        /// The getter is called on every property read, so each value reflects the current summary
        /// rather than a snapshot.
        /// </summary>
        internal OpcServerDiagnostics(Func<Ua.ServerDiagnosticsSummaryDataType> contentGetter)
        {
            ArgumentValidator.CanNullOrDefault(contentGetter, nameof(contentGetter), false);
            _contentGetter = contentGetter;
        }

        /// <summary>
        /// The raw summary may be null when the getter has no data. The typed properties below map
        /// that case to 0.
        /// </summary>
        Ua.ServerDiagnosticsSummaryDataType IOpcContainer<Ua.ServerDiagnosticsSummaryDataType>.Content => _contentGetter();

        object IOpcContainer.Content => _contentGetter();

        /// <summary>
        /// Gets the number of sessions created since the start of the OPC server.
        /// </summary>
        public long CumulatedSessionCount => _contentGetter()?.CumulatedSessionCount ?? 0;

        /// <summary>
        /// Gets the number of subscriptions created since the start of the OPC server.
        /// </summary>
        public long CumulatedSubscriptionCount => _contentGetter()?.CumulatedSubscriptionCount ?? 0;

        /// <summary>
        /// Gets the current number of active sessions in the OPC server.
        /// </summary>
        public long CurrentSessionCount => _contentGetter()?.CurrentSessionCount ?? 0;

        /// <summary>
        /// Gets the current number of active subscriptions in the OPC server.
        /// </summary>
        public long CurrentSubscriptionCount => _contentGetter()?.CurrentSubscriptionCount ?? 0;

        /// <summary>
        /// Gets the number of publish requests enqueued that were not yet processed.
        /// </summary>
        public long PublishingIntervalCount => _contentGetter()?.PublishingIntervalCount ?? 0;

        /// <summary>
        /// Gets the total number of requests rejected because the server was too busy.
        /// </summary>
        public long RejectedRequestsCount => _contentGetter()?.RejectedRequestsCount ?? 0;

        /// <summary>
        /// Gets the total number of sessions rejected because of too many sessions.
        /// </summary>
        public long RejectedSessionCount => _contentGetter()?.RejectedSessionCount ?? 0;

        /// <summary>
        /// Gets the total number of requests rejected due to security check failures.
        /// </summary>
        public long SecurityRejectedRequestsCount => _contentGetter()?.SecurityRejectedRequestsCount ?? 0;

        /// <summary>
        /// Gets the total number of sessions rejected due to the security checks failures.
        /// </summary>
        public long SecurityRejectedSessionCount => _contentGetter()?.SecurityRejectedSessionCount ?? 0;

        /// <summary>
        /// Gets the total number of views registered in the OPC server.
        /// </summary>
        public long ServerViewCount => _contentGetter()?.ServerViewCount ?? 0;

        /// <summary>
        /// Gets the total number of sessions closed by the OPC server due to timeout
        /// or any other reason.
        /// </summary>
        public long SessionAbortCount => _contentGetter()?.SessionAbortCount ?? 0;

        /// <summary>
        /// Gets the total number of sessions closed by the OPC server due to timeout.
        /// </summary>
        public long SessionTimeoutCount => _contentGetter()?.SessionTimeoutCount ?? 0;
    }
}
