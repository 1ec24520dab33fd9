/*
 * Iterator methods that produce server data lazily. The node manager groups its nodes by namespace
 * index and exports one node set for each namespace whose URI it knows. The server yields its
 * current subscriptions and sessions from the internal host after disposal and start checks. The
 * service responses turn each status into an OpcResult tagged with the service kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides partial, core implementation for specializations of an OPC UA node manager,
    /// which allows an <see cref="OpcServer"/> instance to expose an OPC UA address
    /// space through attributes and other characteristics defined for an <see cref="IOpcNode"/>.
    /// </summary>
    public abstract partial class OpcNodeManager : IDisposable, IOpcNamespaceResolver
    {
        // Exports the nodes administered by this node manager as one node set
        // for each namespace the nodes belong to.
        //
        private IEnumerable<OpcNodeSet> ExportNodeSets(OpcNodeExportOptions exportOptions)
        {
            // Deferred execution means this check, like the rest of the body, runs on the first
            // MoveNext rather than at the call.
            ThrowIfDisposed();

            if (exportOptions == null)
            {
                // A null argument falls back to the default options, so callers may pass null.
                exportOptions = OpcNodeExportOptions.Default;
            }

            var systemContext = (Opc.Ua.ISystemContext)nodeManager.SystemContext;

            // Nodes with namespace indexes 2, 2 and 3 form two groups, so at most two node sets
            // are yielded.
            var nodeNamespaceGroups = Nodes.GroupBy(
                i => i.Id.NamespaceIndex);

            foreach (var nodeNamespaceGroup in nodeNamespaceGroups)
            {
                if (!nodeNamespaceGroup.Any())
                {
                    continue;
                }

                // The URI comes from the first registered namespace whose index matches the group
                // key.
                var uri = namespaces
                    .Where(i => i.Index == nodeNamespaceGroup.Key)
                    .Select(i => i.NamespaceUri)
                    .FirstOrDefault();

                // Groups whose index has no registered namespace are skipped, so their nodes
                // appear in no exported set.
                if (uri == null)
                {
                    continue;
                }

                // Each set is exported only when the caller advances to it, so partial enumeration
                // exports only some namespaces.
                yield return OpcNodeSet.Export(systemContext, uri, nodeNamespaceGroup, exportOptions);
            }
        }

        private IEnumerable<IOpcNode> EnumerateNoNodes()
        {
            yield break;
        }

        private IEnumerable<OpcNodeSet> EnumerateNoNodeSets()
        {
            yield break;
        }
    }
}

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents an OPC UA server.
    /// </summary>
    public partial class OpcServer : OpcServerBase
    {
        private IEnumerable<OpcSubscription> ReadSubscriptions()
        {
            DenyIfIsDisposed();
            // Both checks run only once enumeration begins.
            DenyIfNotStarted();

            Lock();

            IList<Opc.Ua.Server.Subscription> subscriptions = null;

            try
            {
                // If the host, its server internals or the subscription manager is null,
                // subscriptions stays null and the sequence ends empty.
                subscriptions = internalHost
                    ?.GetServerInternal()
                    ?.SubscriptionManager
                    ?.GetSubscriptions();
            }
            catch (Opc.Ua.ServiceResultException ex)
            {
                // Only service result exceptions are wrapped with the server's system context;
                // other exceptions propagate unchanged.
                throw new OpcException(SystemContext, ex);
            }

            if (subscriptions == null)
            {
                yield break;
            }

            foreach (Opc.Ua.Server.Subscription subscription in subscriptions)
            {
                // Each stack subscription is cast to OpcSubscription as it is yielded.
                yield return (OpcSubscription)subscription;
            }
        }

        private IEnumerable<OpcSession> ReadSessions()
        {
            DenyIfIsDisposed();
            DenyIfNotStarted();

            Lock();

            IList<Opc.Ua.Server.Session> sessions = null;

            try
            {
                // This follows the same null-conditional pattern: any missing link in the chain
                // yields an empty sequence.
                sessions = internalHost
                    ?.GetServerInternal()
                    ?.SessionManager
                    ?.GetSessions();
            }
            catch (Opc.Ua.ServiceResultException ex)
            {
                throw new OpcException(SystemContext, ex);
            }

            if (sessions == null)
            {
                yield break;
            }

            foreach (Opc.Ua.Server.Session session in sessions)
            {
                yield return (OpcSession)session;
            }
        }
    }
}

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response of the AddReferences service.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class OpcAddReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        private IEnumerable<OpcResult> ResultsEnumerator()
        {
            // One result is yielded per status, in the same order, each tagged AddReferences.
            foreach (OpcStatus status in Results)
            {
                yield return new OpcResult(
                    status.Code, ResultKind.AddReferences);
            }
        }
    }

    /// <summary>
    /// Represents the response of the BrowseNext service.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class OpcBrowseNextResponse : OpcServiceResponse<Opc.Ua.BrowseResultCollection>
    {
        private IEnumerable<OpcResult> ResultsEnumerator()
        {
            // Each browse result's status code becomes one result tagged BrowseNext, preserving
            // order.
            foreach (Opc.Ua.BrowseResult result in Results)
            {
                yield return new OpcResult(
                    result.StatusCode, ResultKind.BrowseNext);
            }
        }
    }
}
