using System;
using System.Globalization;
using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client {

    /// <summary>Provides server and client communication status.</summary>
    public class OpcClientKeepAlive {

        /// <summary>The default timer interval.</summary>
        public static readonly int DefaultInterval = 5000;

        private readonly OpcClient m_client;

        private int m_interval;

        private OpcException m_exception;
        private OpcServerState m_serverState;
        private readonly OpcStatus m_status;
        private DateTime? m_time;

        internal OpcClientKeepAlive(OpcClient client) {
            Guard.ThrowIfNullDeep(client, "client", false);

            m_client = client;
            m_interval = DefaultInterval;

            m_status = new OpcStatus();
        }

        public event EventHandler Updated;

        /// <summary>Gets an <see cref="OpcException"/> if a communication error occurred when the <see cref="Interval"/> elapsed last time.</summary>
        public OpcException Exception => m_exception;

        private void SetException(OpcException exception) {
            m_exception = exception;
        }

        /// <summary>Gets and sets the interval between server requests to tell it the current client health.</summary>
        public int Interval {
            get {
                Session session = m_client.GetSession();

                // An open session's interval wins; the stored value is used only while no session
                // exists.
                return session != null ? session.KeepAliveInterval : m_interval;
            }
            set {
                // Zero is accepted; negative values throw.
                Guard.ThrowIfOutOfRange<int>(value, "value", 0, int.MaxValue);

                Session session = m_client.GetSession();

                if (session != null) {
                    session.KeepAliveInterval = value;
                }

                // Kept even when a session exists, so the getter still returns it after the
                // session goes away.
                m_interval = value;
            }
        }

        /// <summary>Gets a value indicating if the keep-alive timer is active.</summary>
        public bool IsActive {
            get {
                bool? isStopped = m_client.GetSession()?.KeepAliveStopped;

                // Without a session there is no timer, so this reports false.
                return isStopped != null && !isStopped.Value;
            }
        }

        public string Message {
            get {
                OpcStatus status = Status;

                // A bad status prefers the exception message and falls back to the status
                // description; otherwise the status code name is shown.
                return status.IsBad ? Exception?.Message ?? status.Description : status.Code.ToString();
            }
        }

        /// <summary>Gets the actual state of the server.</summary>
        public OpcServerState ServerState => m_serverState;

        private void SetServerState(OpcServerState serverState) {
            m_serverState = serverState;
        }

        /// <summary>Gets a <see cref="OpcStatus"/> object with the status of the current server.</summary>
        public OpcStatus Status => m_status;

        /// <summary>Gets the date and time on the server.</summary>
        public DateTime? Time => m_time;

        private void SetTime(DateTime? time) {
            m_time = time;
        }

        #region ToString

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation
        /// using the formatting conventions of the invariant culture.
        /// </summary>
        public override string ToString() {
            return ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation
        /// using the specified culture-specific format information.
        /// </summary>
        /// <param name="provider">
        /// An <see cref="IFormatProvider"/> that supplies
        /// culture-specific formatting information.
        /// </param>
        public string ToString(IFormatProvider provider) {
            // The time prefix is left out when no time is known, giving e.g. "[<time>] Good" or
            // just "Good".
            return (m_time != null ? String.Concat("[", m_time?.ToString(provider), "] ") : null)
                + Message;
        }

        #endregion

        internal void Subscribe() {
            // Resetting first also raises Updated, so listeners see the cleared state before new
            // keep-alives arrive.
            Unsubscribe();

            Session session = m_client.GetSession();

            if (session != null) {
                // Removing before adding keeps repeated Subscribe calls from attaching the handler
                // twice.
                session.KeepAlive -= HandleKeepAlive;
                session.KeepAlive += HandleKeepAlive;
            }
        }

        internal void Unsubscribe() {
            Session session = m_client.GetSession();

            if (session != null) {
                session.KeepAlive -= HandleKeepAlive;
            }

            ResetState();
        }

        /// <summary>Raises the <see cref="Updated"/> event.</summary>
        /// <param name="e">
        /// <para>The <see cref="EventArgs"/> objec with informations about the event occurred.</para>
        /// </param>
        protected virtual void OnUpdated(EventArgs e) {
            Updated?.Invoke(this, e);
        }

        private void HandleKeepAlive(Session session, KeepAliveEventArgs e) {
            // The cast through int relies on both state enums sharing the same numeric values.
            SetServerState((OpcServerState)(int)e.CurrentState);
            SetTime(new DateTime?(e.CurrentTime));

            ServiceResult status = e.Status;

            // A non-bad status clears any exception left from an earlier keep-alive.
            if (Opc.Ua.ServiceResult.IsBad(status)) {
                SetException(new OpcException(m_client.SystemContext, (OpcResult)status));
            }
            else {
                SetException((OpcException)null);
            }

            status = e.Status;

            // A missing status is treated as Good.
            if (status == null) {
                Status.Update(OpcStatusCode.Good);
            }
            else {
                Status.SetStatus(status.Code);
            }

            OnUpdated(EventArgs.Empty);
        }

        /// <summary>Occurs when keep-alive timer has been stopped internally.</summary>
        private void ResetState() {
            Session session = m_client.GetSession();

            // With a session the time falls back to its last keep-alive time rather than being
            // cleared.
            if (session == null) {
                SetTime(default(DateTime?));
            }
            else {
                SetTime(new DateTime?(session.LastKeepAliveTime));
            }

            SetServerState(OpcServerState.Unknown);

            // Listeners are notified on every reset, including calls from Unsubscribe with no
            // session.
            OnUpdated(EventArgs.Empty);
        }
    }
}
