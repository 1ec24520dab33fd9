using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents an OPC UA server.
    /// </summary>
    public partial class OpcServer : OpcServerBase, IOpcNamespaceResolver
    {
        private IEnumerable<OpcSession> EnumerateSessions()
        {
            // All three checks run on the first MoveNext, not when the method is called, because
            // this is an iterator method.
            this.DenyIfIsDisposed();
            this.DenyIfNotStarted();
            this.CheckIsInitialized();

            // Any missing link in the host, server or manager chain gives an empty sequence
            // instead of an exception.
            IList<Opc.Ua.Server.Session> sessions =
                this.serverHost?.GetServerInternal()?.SessionManager?.GetSessions();
            if (sessions == null)
            {
                yield break;
            }

            foreach (Opc.Ua.Server.Session session in sessions)
            {
                // Each session must be an OpcSession, or the cast throws InvalidCastException
                // during enumeration.
                yield return (OpcSession)session;
            }
        }

        private IEnumerable<OpcSubscription> EnumerateSubscriptions()
        {
            this.DenyIfIsDisposed();
            this.DenyIfNotStarted();
            this.CheckIsInitialized();

            IList<Opc.Ua.Server.Subscription> subscriptions = null;
            try
            {
                // Unlike EnumerateSessions, this chain is not null-checked, so a missing host or
                // manager throws. Only stack service errors are wrapped as OpcException.
                subscriptions = this.serverHost.GetServerInternal().SubscriptionManager.GetSubscriptions();
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(ex);
            }

            foreach (Opc.Ua.Server.Subscription subscription in subscriptions)
            {
                yield return (OpcSubscription)subscription;
            }
        }

        /// <summary>
        /// Checks that the server may hand out its sessions and subscriptions: runs the licence
        /// check of the server (<see cref="OpcServerBase"/>), which throws when it fails.
        /// </summary>
        private void CheckIsInitialized()
        {
            base.CheckLicense();
        }
    }
}
