/*
 * Tracks disposable resources per session id in a static map guarded by a single lock. Register
 * files a resource under a session and, for IOpcComponent resources, subscribes to Disposed. A
 * resource disposed elsewhere then drops out of every session list. Release disposes everything
 * for a session and removes its entry, while Unregister removes one resource without disposing it.
 * A session entry whose list becomes empty is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix
{
    internal static class OpcSessionResourceManager
    {
        /// <summary>
        /// Maps each session id to its resources; a key stays only while its session still has
        /// resources.
        /// </summary>
        private static Dictionary<OpcNodeId, List<IDisposable>> sessionsResources
            = new Dictionary<OpcNodeId, List<IDisposable>>();

        private static object syncRoot = new object();

        public static void Register(OpcNodeId sessionId, IDisposable resource)
        {
            OpcFaultHelper.ThrowIfNull(sessionId, nameof(sessionId));
            OpcFaultHelper.ThrowIfNull(resource, nameof(resource));

            lock (syncRoot)
            {
                List<IDisposable> resources = null;
                if (sessionsResources.ContainsKey(sessionId))
                {
                    resources = sessionsResources[sessionId];
                }
                else
                {
                    resources = new List<IDisposable>();
                    sessionsResources.Add(sessionId, resources);
                }

                // A resource already listed for this session is ignored, so registering it again
                // adds neither a second entry nor a second event subscription.
                if (!resources.Contains(resource))
                {
                    resources.Add(resource);
                    if (resource is IOpcComponent component)
                    {
                        component.Disposed += HandleResourceDisposed;
                    }
                }
            }
        }

        public static void Release(OpcNodeId sessionId)
        {
            OpcFaultHelper.ThrowIfNull(sessionId, nameof(sessionId));

            lock (syncRoot)
            {
                // Resources returns an array copy, so this loop is unaffected if disposal raises
                // Disposed and the handler edits the live list. The handler re-entering the lock
                // on the same thread is allowed by Monitor.
                var resources = Resources(sessionId);
                foreach (var resource in resources)
                {
                    resource.Dispose();
                }
                sessionsResources.Remove(sessionId);
            }
        }

        public static IEnumerable<IDisposable> Resources(OpcNodeId sessionId)
        {
            OpcFaultHelper.ThrowIfNull(sessionId, nameof(sessionId));

            lock (syncRoot)
            {
                // The snapshot array is taken under the lock, so later changes to the session's
                // list do not show in it. An unknown session yields an empty array.
                IDisposable[] resources = null;
                if (sessionsResources.ContainsKey(sessionId))
                {
                    resources = sessionsResources[sessionId].ToArray();
                }
                else
                {
                    resources = new IDisposable[0];
                }
                return resources;
            }
        }

        public static void Unregister(OpcNodeId sessionId, IDisposable resource)
        {
            OpcFaultHelper.ThrowIfNull(sessionId, nameof(sessionId));
            OpcFaultHelper.ThrowIfNull(resource, nameof(resource));

            lock (syncRoot)
            {
                if (sessionsResources.ContainsKey(sessionId))
                {
                    var resources = sessionsResources[sessionId];
                    if (resources.Contains(resource))
                    {
                        if (resource is IOpcComponent component)
                        {
                            component.Disposed -= HandleResourceDisposed;
                        }
                        resources.Remove(resource);
                    }

                    // Drops the session entry once its last resource is gone.
                    if (resources.Count == 0)
                    {
                        sessionsResources.Remove(sessionId);
                    }
                }
            }
        }

        private static void HandleResourceDisposed(object sender, EventArgs e)
        {
            var resource = (IOpcComponent)sender;
            // Unsubscribing first stops any later Disposed raised by the same component from
            // reaching this handler again.
            resource.Disposed -= HandleResourceDisposed;

            lock (syncRoot)
            {
                // The dictionary is copied to an array because entries may be removed during the
                // loop. The resource is removed from every session that lists it, not just the
                // first.
                var sessionResources = sessionsResources.ToArray();
                foreach (var sessionResource in sessionResources)
                {
                    var sessionId = sessionResource.Key;
                    var resources = sessionResource.Value;
                    if (resources.Remove(resource))
                    {
                        if (resources.Count == 0)
                        {
                            sessionsResources.Remove(sessionId);
                        }
                    }
                }
            }
        }
    }
}
