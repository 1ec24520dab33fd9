using System.Collections;
using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Controls the base behavior of an OPC UA server implementation.
    /// </summary>
    public partial class OpcServer : OpcServerBase
    {
        /// <summary>
        /// Returns an enumeration of current active sessions.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no sessions available.
        /// </returns>
        public IEnumerable<OpcSession> Sessions()
        {
            // As an iterator, none of these checks runs until the caller starts enumerating, so a
            // disposed or stopped server fails at the first MoveNext, not at the call.
            this.DenyIfIsDisposed();
            this.DenyIfNotStarted();
            this.EnsureInitialization();

            IList<Opc.Ua.Server.Session> sessions;
            try
            {
                // Each link in the chain may be null before start-up finishes or after shutdown;
                // any null yields an empty sequence instead of an exception.
                sessions = this.m_server?.GetCurrentInstance()?.SessionManager?.GetSessions();
            }
            catch (ServiceResultException exception)
            {
                // Stack service errors are rewrapped so callers only need to handle the SDK
                // exception type.
                throw new OpcException(base.SystemContext, exception);
            }

            // The session manager may have returned null,
            // in which case we also need to return an empty sequence.
            if (sessions != null)
            {
                // The cast in foreach assumes every stack session is an OpcSession; a different
                // session type would throw InvalidCastException mid-enumeration.
                foreach (OpcSession session in sessions)
                {
                    yield return session;
                }
            }
        }

        /// <summary>
        /// Returns an enumeration of current active subscriptions.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no subscriptions available.
        /// </returns>
        public IEnumerable<OpcSubscription> Subscriptions()
        {
            // Same deferred checks as Sessions: they fire on the first MoveNext, not when this
            // method is called.
            this.DenyIfIsDisposed();
            this.DenyIfNotStarted();
            this.EnsureInitialization();

            IList<Opc.Ua.Server.Subscription> subscriptions;
            try
            {
                // A null anywhere in the chain produces an empty sequence rather than an error.
                subscriptions = this.m_server?.GetCurrentInstance()?.SubscriptionManager?.GetSubscriptions();
            }
            catch (ServiceResultException exception)
            {
                throw new OpcException(base.SystemContext, exception);
            }

            if (subscriptions != null)
            {
                // Each stack subscription is cast to OpcSubscription; any other type would throw
                // during enumeration.
                foreach (OpcSubscription subscription in subscriptions)
                {
                    yield return subscription;
                }
            }
        }
    }
}
