/*
 * Lists the server's current subscriptions and sessions as library types, read from the managers
 * of the internal server. Both methods are iterators, so the disposed and started guards and
 * Connect run only when enumeration begins. A ServiceResultException raised while fetching a list
 * is rethrown as OpcException. Each item is then cast to the library type as it is yielded.
 */
using Opc.Ua;
using Opc.Ua.Server;
using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    public partial class OpcServer : OpcServerBase, IOpcNamespaceResolver
    {
        public IEnumerable<OpcSubscription> GetSubscriptions()
        {
            DenyIfIsDisposed();
            DenyIfNotStarted();

            Connect();

            IList<Subscription> subscriptions = null;

            try
            {
                // Only the fetch is inside the try, so exceptions from the casts while yielding
                // are not wrapped in OpcException.
                subscriptions = server.GetInternalServer().SubscriptionManager.GetSubscriptions();
            }
            catch (ServiceResultException exception)
            {
                throw new OpcException(exception);
            }

            foreach (var subscription in subscriptions)
            {
                yield return (OpcSubscription)subscription;
            }
        }

        public IEnumerable<OpcSession> GetSessions()
        {
            DenyIfIsDisposed();
            DenyIfNotStarted();

            Connect();

            IList<Opc.Ua.Server.Session> sessions = null;

            try
            {
                sessions = server.GetInternalServer().SessionManager.GetSessions();
            }
            catch (ServiceResultException exception)
            {
                throw new OpcException(exception);
            }

            foreach (var session in sessions)
            {
                yield return (OpcSession)session;
            }
        }
    }
}
