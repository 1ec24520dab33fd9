using System;
using System.Globalization;
using Opc.Ua.Client;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a wrapper for the <see cref="Session.KeepAlive"/> event.
    /// </summary>
    public class OpcClientKeepAlive
    {
        /// <summary>
        /// Default keep-alive interval in milliseconds, used until a session exists or a caller
        /// sets another value.
        /// </summary>
        public static readonly int DefaultInterval = 5000;

        private readonly OpcClient client;
        /// <summary>
        /// Cached interval, applied whenever no session is available; the setter keeps it in step
        /// with the session.
        /// </summary>
        private int interval;
        private OpcException exception;
        private OpcServerState serverState;
        private readonly OpcStatus status;
        private DateTime? time;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientKeepAlive"/> class.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> which owns the <see cref="OpcClientKeepAlive"/> instance.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="client"/> is <see langword="null"/>.
        /// </exception>
        internal OpcClientKeepAlive(OpcClient client)
        {
            ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

            this.client = client;
            this.interval = DefaultInterval;
            this.status = new OpcStatus();
        }

        /// <summary>
        /// Occurs after the <see cref="Session"/> sends a keep alive request.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Gets the last exception from the <see cref="Updated"/> event.
        /// </summary>
        public OpcException Exception
        {
            get { return this.exception; }
        }

        private void PrivateSetException(OpcException exception)
        {
            this.exception = exception;
        }

        /// <summary>
        /// Gets or sets the keep alive interval in milliseconds.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="value"/> is less than zero.</para>
        /// </exception>
        public int Interval
        {
            get
            {
                // The live session's interval wins over the cached field, so the getter reflects
                // what the session actually uses.
                var session = this.client.GetSession();
                if (session != null)
                {
                    return session.KeepAliveInterval;
                }

                return this.interval;
            }
            set
            {
                // Zero is accepted; only negative values are rejected.
                ArgumentGuard.InRange(value, StringResources.Lookup(414809231), 0, Int32.MaxValue);

                var session = this.client.GetSession();
                if (session != null)
                {
                    // The value is pushed to an existing session and also cached, so a session
                    // created later can be given the same interval.
                    session.KeepAliveInterval = value;
                }

                this.interval = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a value has been reported
        /// by the <see cref="Updated"/> event.
        /// </summary>
        public bool IsActive
        {
            get
            {
                var session = this.client.GetSession();
                // Null when there is no session, which makes the property report inactive rather
                // than throw.
                var stopped = session?.KeepAliveStopped;

                return stopped.HasValue == true && !stopped.Value;
            }
        }

        /// <summary>
        /// Gets the keep alive message from the <see cref="Updated"/> event.
        /// </summary>
        public string Message
        {
            get
            {
                var status = this.Status;
                if (status.IsBad)
                {
                    // A bad status prefers the exception message from the last keep-alive and
                    // falls back to the status description.
                    return this.Exception?.Message ?? status.Description;
                }
                else
                {
                    return status.Code.ToString();
                }
            }
        }

        /// <summary>
        /// Gets the server state from the <see cref="Updated"/> event.
        /// </summary>
        public OpcServerState ServerState
        {
            get { return this.serverState; }
        }

        private void PrivateSetServerState(OpcServerState serverState)
        {
            this.serverState = serverState;
        }

        /// <summary>
        /// Gets the OPC UA service result from the <see cref="Updated"/> event.
        /// </summary>
        public OpcStatus Status
        {
            get { return this.status; }
        }

        /// <summary>
        /// Gets the server time from the <see cref="Updated"/> event.
        /// </summary>
        public DateTime? Time
        {
            get { return this.time; }
        }

        private void PrivateSetTime(DateTime? time)
        {
            this.time = time;
        }

        /// <summary>
        /// Converts the values of this instance to its equivalent string representation.
        /// </summary>
        /// <returns>
        /// The string representation of the values of this instance.
        /// </returns>
        public override String ToString()
        {
            return this.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the values of this instance to its equivalent
        /// string representation using the specified culture-specific format information.
        /// </summary>
        /// <param name="provider">
        /// An <see cref="IFormatProvider"/> that supplies culture-specific
        /// formatting information.
        /// </param>
        /// <returns>
        /// The string representation of the values of this instance,
        /// as specified by <paramref name="provider"/>.
        /// </returns>
        public String ToString(IFormatProvider provider)
        {
            // Time is formatted with the given provider; when no time was reported only the
            // message is returned.
            var time = this.Time?.ToString(provider);
            if (time != null)
            {
                time = StringResources.Lookup(415119695) + time + StringResources.Lookup(414794287);
            }

            return time + this.Message;
        }

        #region Internals

        internal void Subscribe()
        {
            // Unsubscribing first also resets the server state and raises Updated, so listeners
            // see a fresh start on every subscribe.
            this.Unsubscribe();

            var session = this.client.GetSession();
            if (session != null)
            {
                // Add the same event handler only once!
                session.KeepAlive -= this.OnKeepAlive;
                session.KeepAlive += this.OnKeepAlive;
            }
        }

        internal void Unsubscribe()
        {
            var session = this.client.GetSession();
            if (session != null)
            {
                session.KeepAlive -= this.OnKeepAlive;
            }

            this.ClearServerState();
        }

        protected virtual void OnUpdated(EventArgs e)
        {
            this.Updated?.Invoke(this, e);
        }

        private void OnKeepAlive(Session session, KeepAliveEventArgs e)
        {
            // The session state enum is cast straight to OpcServerState, so the two enums must
            // keep matching numeric values.
            this.PrivateSetServerState((OpcServerState)e.CurrentState);
            this.PrivateSetTime(e.CurrentTime);

            var serviceResult = e.Status;
            if (Opc.Ua.ServiceResult.IsBad(serviceResult))
            {
                // A bad keep-alive result is kept as an exception for Message and the Exception
                // property; a good result clears any earlier one.
                this.PrivateSetException(new OpcException(this.client.SystemContext, serviceResult));
            }
            else
            {
                this.PrivateSetException(null);
            }

            var serviceResultInfo = e.Status;
            // A null status counts as Good, so Status is always updated before Updated is raised.
            if (serviceResultInfo == null)
            {
                this.Status.Update(OpcStatusCode.Good);
            }
            else
            {
                this.Status.PrivateSetCode(serviceResultInfo.Code);
            }

            // Raised last, after server state, time, exception and status are all set, so handlers
            // see a consistent snapshot.
            this.OnUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the session's last keep-alive time if a session still exists, otherwise clears it,
        /// and always resets the state to Unknown.
        /// </summary>
        private void ClearServerState()
        {
            var session = this.client.GetSession();
            if (session != null)
            {
                this.PrivateSetTime(session.LastKeepAliveTime);
            }
            else
            {
                this.PrivateSetTime(null);
            }

            this.PrivateSetServerState(OpcServerState.Unknown);
            this.OnUpdated(EventArgs.Empty);
        }

        #endregion
    }
}
