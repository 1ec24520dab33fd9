using System;
using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents a wrapper around the OPC UA server instance that facilitates the development of OPC UA servers.
    /// </summary>
    public partial class OpcServer : OpcServerBase
    {
        /// <summary>
        /// Gets a collection of sessions that are currently managed by the server instance.
        /// </summary>
        /// <value>
        /// An enumerable collection that can be used to iterate all available sessions.
        /// </value>
        /// <exception cref="ObjectDisposedException">
        /// The current <see cref="OpcServer"/> is disposed and the requested operation is not valid.
        /// </exception>
        public override IEnumerable<OpcSession> Sessions
        {
            // The checks below are part of an iterator, so they run on the first MoveNext rather
            // than when the property is read.
            get
            {
                this.DenyIfIsDisposed();
                this.DenyIfNotStarted();
                base.CheckLicense();

                IList<Session> sessions = null;

                try
                {
                    // Any missing link in the host, internal server or session manager chain
                    // yields an empty sequence instead of throwing.
                    sessions = this.serverHost?.GetServerInternal()?.SessionManager?.GetSessions();
                }
                catch (ServiceResultException exception)
                {
                    // Protocol failures while reading the session list are rethrown as
                    // OpcException tied to this server's system context.
                    throw new OpcException(this.SystemContext, exception);
                }

                if (sessions == null)
                    yield break;

                // Each session is cast to OpcSession; a session of another type fails the cast
                // during enumeration.
                foreach (var session in sessions)
                    yield return (OpcSession)session;
            }
        }

        /// <summary>
        /// Gets a collection of subscriptions that are currently belonging to any session managed by the server instance.
        /// </summary>
        /// <value>
        /// An enumerable collection that can be used to iterate all available subscriptions.
        /// </value>
        /// <exception cref="ObjectDisposedException">
        /// The current <see cref="OpcServer"/> is disposed and the requested operation is not valid.
        /// </exception>
        public override IEnumerable<OpcSubscription> Subscriptions
        {
            get
            {
                this.DenyIfIsDisposed();
                this.DenyIfNotStarted();
                base.CheckLicense();

                IList<Subscription> subscriptions = null;

                try
                {
                    // As with sessions, a missing host or subscription manager yields an empty
                    // sequence.
                    subscriptions = this.serverHost?.GetServerInternal()?.SubscriptionManager?.GetSubscriptions();
                }
                catch (ServiceResultException exception)
                {
                    throw new OpcException(this.SystemContext, exception);
                }

                if (subscriptions == null)
                    yield break;

                // The list is read once when enumeration starts, so later subscription changes are
                // not reflected in an ongoing enumeration.
                foreach (var subscription in subscriptions)
                    yield return (OpcSubscription)subscription;
            }
        }
    }
}
