/*
 * Pages through event history for a set of nodes by sending read-events-history requests through
 * the client and following the server's continuation points. The constructor fetches the first
 * page at once. Each MoveNextPage sends as many requests as it needs to fill one page, builds an
 * OpcEventHistoryPage and stores the continuation points on the shared HistoryReadValueId objects;
 * later calls read those to decide which nodes still have data. Close releases any open
 * continuation points on the server and stops paging, and Dispose closes and then makes every
 * accessor throw. The dictionary methods either read the current page or move forward through
 * pages, never backward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    internal class OpcEventHistoryNavigator<T> : IOpcEventHistoryNavigator<T>
        where T : OpcEvent
    {
        #region Fields

        /// <summary>
        /// Upper bound on requests for one page; reaching it throws instead of looping on a server
        /// that keeps returning continuation points.
        /// </summary>
        private const int MaxPageRequestCount = 1000;

        private OpcClient client;

        /// <summary>
        /// Turns one node's result into events; countResultCallback reports how many events that
        /// result holds, and that count, not the converted sequence, drives the paging logic.
        /// </summary>
        private Func<Opc.Ua.HistoryReadResult, IEnumerable<T>> convertResultCallback;

        private Func<Opc.Ua.HistoryReadResult, int> countResultCallback;

        private IOpcEventHistoryPage<T> currentPage;

        /// <summary>
        /// Number of requests sent while building the current page; reset at the start of each
        /// MoveNextPage.
        /// </summary>
        private int currentPageRequestCount;

        private OpcReadEventHistoryDetails details;

        private bool isClosed;
        private bool isDisposed;

        /// <summary>
        /// Shared by every request. Each element's ContinuationPoint is updated in place and is the
        /// only record of which nodes still have more history.
        /// </summary>
        private Opc.Ua.HistoryReadValueId[] nodes;

        /// <summary>
        /// Null when the details are unlimited, otherwise NumberOfEvents; it is the per-node event
        /// target for one page.
        /// </summary>
        private int? pageSize;

        #endregion Fields

        #region Constructors and Destructor

        /// <summary>
        /// Loads the first page right away, so a new navigator is already closed when no node
        /// returns any events.
        /// </summary>
        private OpcEventHistoryNavigator(
            OpcClient client,
            OpcReadEventHistoryDetails details,
            Opc.Ua.HistoryReadValueId[] nodes,
            Func<Opc.Ua.HistoryReadResult, IEnumerable<T>> convertResultCallback,
            Func<Opc.Ua.HistoryReadResult, int> countResultCallback)
        {
            this.client = client;
            this.details = details;
            this.nodes = nodes;
            this.convertResultCallback = convertResultCallback;
            this.countResultCallback = countResultCallback;

            if (details != null && !details.IsUnlimited)
                this.pageSize = details.NumberOfEvents;

            this.MoveNextPage();
        }

        #endregion Constructors and Destructor

        #region Public Properties

        /// <summary>
        /// Before any page exists, or after closing, this yields an empty sequence; otherwise the
        /// lookup goes to the current page, where nodes with no events on that page are absent.
        /// </summary>
        public IEnumerable<T> this[OpcNodeId nodeId]
        {
            get
            {
                if (this.isDisposed)
                    throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

                if (this.currentPage == null)
                    return Enumerable.Empty<T>();

                return this.currentPage[nodeId];
            }
        }

        public OpcClient Client
        {
            get { return this.client; }
        }

        public IOpcEventHistoryPage<T> CurrentPage
        {
            get { return this.currentPage; }
        }

        public OpcReadEventHistoryDetails Details
        {
            get { return this.details; }
        }

        #endregion Public Properties

        #region Public Methods

        public static IOpcEventHistoryNavigator<T> Create(
            OpcClient client,
            OpcReadEventHistoryDetails details,
            Opc.Ua.HistoryReadValueId[] nodes,
            Func<Opc.Ua.HistoryReadResult, IEnumerable<T>> convertResultCallback,
            Func<Opc.Ua.HistoryReadResult, int> countResultCallback)
        {
            Guard.NotNull(client, "client");
            Guard.NotNull(details, "details");
            Guard.NotNull(nodes, "nodes");
            Guard.NotNull(convertResultCallback, "convertResultCallback");
            Guard.NotNull(countResultCallback, "countResultCallback");

            return new OpcEventHistoryNavigator<T>(
                client,
                details,
                nodes,
                convertResultCallback,
                countResultCallback);
        }

        /// <summary>
        /// Sends one extra request with ReleaseContinuationPoints set only when some node still
        /// holds a continuation point, so the server can free them. After this, MoveNextPage
        /// returns false.
        /// </summary>
        public void Close()
        {
            if (this.nodes.Any(node => node.ContinuationPoint != null))
            {
                ((IOpcService<OpcReadEventsHistoryResponse, OpcReadEventsHistoryRequest>)this.client).Invoke(new OpcReadEventsHistoryRequest(
                    this.details,
                    nodes)
                {
                    ReleaseContinuationPoints = true
                });
            }

            this.currentPage = null;
            this.currentPageRequestCount = 0;
            this.isClosed = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            if (this.currentPage == null)
                return Enumerable.Empty<T>().GetEnumerator();

            return this.currentPage.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Returns true when a page was stored and false once the navigator is closed.
        /// </summary>
        public bool MoveNextPage()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            if (this.isClosed)
                return false;

            this.currentPageRequestCount = 0;

            var pageEvents = new Dictionary<OpcNodeId, IEnumerable<T>>();
            var pageEventCounts = new Dictionary<OpcNodeId, int>();

            Opc.Ua.HistoryReadValueId[] queryNodes = null;

            // The first page queries every node. ToArray copies only the array, so nulling entries
            // in queryNodes leaves nodes intact, while continuation points set on the elements are
            // shared.
            if (this.currentPage == null)
            {
                queryNodes = this.nodes.ToArray();
            }
            else
            {
                // NOTE: Move to the next continue point to get the next page, but only for nodes with a continuation point.
                queryNodes = nodes.Select(node => new { Node = node, ContinuePoint = node.ContinuationPoint })
                    .Where(t => t.ContinuePoint != null)
                    .Select(t => t.Node)
                    .ToArray();
            }

            // Keeps sending requests until each queried node is done for this page: it failed, ran
            // out of continuation points or reached pageSize.
            while (queryNodes.Length != 0)
            {
                this.currentPageRequestCount++;

                // The check comes after the increment, so the 1000th attempt throws and at most
                // 999 requests are sent for one page.
                if (this.currentPageRequestCount == MaxPageRequestCount)
                {
                    var error = new Opc.Ua.ServiceResultException(new Opc.Ua.ServiceResult(
                        Opc.Ua.StatusCodes.BadCommunicationError,
                        "BadCommunicationError",
                        "http://opcfoundation.org/UA/",
                        new Opc.Ua.LocalizedText(
                            new Opc.Ua.TranslationInfo(
                                "BadCommunicationError",
                                "en-US",
                                "The maximum number of event history page requests has been reached."))));

                    throw new OpcException(OpcContext.Empty, error);
                }

                var request = new OpcReadEventsHistoryRequest(this.details, queryNodes);
                var response = ((IOpcService<OpcReadEventsHistoryResponse, OpcReadEventsHistoryRequest>)this.client).Invoke(request);
                var results = response.Results;

                // A null or empty result set ends the page with whatever has been gathered so far.
                if (results == null || results.Count == 0)
                    break;

                for (int i = 0; i < results.Count; i++)
                {
                    // Results are matched to queryNodes by position.
                    var queryNode = queryNodes[i];
                    var nodeId = (OpcNodeId)queryNode.NodeId;
                    var nodeEvent = results[i];

                    // NOTE: Remove the node from the query and move to the next, if it provides no event data.
                    if (nodeEvent == null || Opc.Ua.StatusCode.IsBad(nodeEvent.StatusCode))
                    {
                        // Clearing the point on the shared node marks it as finished for later
                        // pages and for Close.
                        queryNode.ContinuationPoint = null;
                        queryNodes[i] = null;
                        continue;
                    }

                    // Counts are summed per node across requests, zero included, so even a node
                    // with no events gets an entry in pageEventCounts.
                    var eventCount = this.countResultCallback(nodeEvent);

                    if (pageEventCounts.ContainsKey(nodeId))
                        pageEventCounts[nodeId] += eventCount;
                    else
                        pageEventCounts.Add(nodeId, eventCount);

                    if (eventCount > 0)
                    {
                        var pageNodeEvents = default(IEnumerable<T>);
                        var nodeEvents = convertResultCallback(nodeEvent);

                        // Sequences from successive requests are chained lazily with Concat.
                        if (pageEvents.TryGetValue(nodeId, out pageNodeEvents))
                            pageEvents[nodeId] = pageNodeEvents.Concat(nodeEvents);
                        else
                            pageEvents.Add(nodeId, nodeEvents);
                    }

                    // Worked example with pageSize 100: a node that returns 60 events and then 50
                    // stops after the second request with 110, and it keeps its continuation
                    // point. A page can therefore hold more than pageSize, and the rest arrives on
                    // the next page.
                    var continuePoint = nodeEvent.ContinuationPoint;

                    // NOTE: Track the continue point; clear the node from the query, if it provides not continue point.
                    queryNode.ContinuationPoint = continuePoint;

                    if (continuePoint == null)
                        queryNodes[i] = null;

                    // NOTE: Clear the node from the query, if we got the number of expected events for the page.
                    if (this.pageSize != null && pageEventCounts[nodeId] >= this.pageSize)
                        queryNodes[i] = null;
                }

                // NOTE: Remove missing/empty nodes from the query.
                queryNodes = queryNodes.Where(node => node != null).ToArray();
            }

            // NOTE: If we got no multiple events or have no continuation points mark the navigator as closed.
            var isPageEmpty = pageEventCounts.Values.All(count => count == 0);
            // Reads the shared nodes, so a node cleared above counts as finished. isPageEmpty is
            // also true when pageEventCounts is empty, as when the first response has no results.
            var hasMorePages = this.nodes.Any(node => node.ContinuationPoint != null);

            if (isPageEmpty && !hasMorePages)
            {
                // No continuation points remain at this point, so Close sends no release request
                // and only sets currentPage to null.
                this.Close();
            }
            else
            {
                // Page indexes start at 0 and rise by one for each stored page.
                var pageIndex = 0;

                if (this.currentPage != null)
                    pageIndex = this.currentPage.Index + 1;

                this.currentPage = new OpcEventHistoryPage<T>(pageIndex, pageEvents);
            }

            return this.currentPage != null;
        }

        /// <summary>
        /// Reads only the current page, one event per node, and does not advance.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToEventDictionary()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            if (this.currentPage == null)
                return new Dictionary<OpcNodeId, T>();

            return this.currentPage.ToEventDictionary();
        }

        /// <summary>
        /// Advances until the current page's index reaches pageIndex, consuming the pages before
        /// it; from page 0, asking for 2 calls MoveNextPage twice. If the current page is already
        /// past pageIndex, or paging ends first, an empty dictionary is returned.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToEventDictionary(int pageIndex)
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            var result = default(IDictionary<OpcNodeId, T>);

            while (true)
            {
                if (this.currentPage == null)
                    break;

                if (this.currentPage.Index == pageIndex)
                    result = this.currentPage.ToEventDictionary();

                if (this.currentPage.Index >= pageIndex)
                    break;

                if (!this.MoveNextPage())
                    break;
            }

            return result ?? new Dictionary<OpcNodeId, T>();
        }

        /// <summary>
        /// Drains every page from the current one onward into one list per node and leaves the
        /// navigator closed. The List cast holds because each value in result is created here as a
        /// List.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            var result = new Dictionary<OpcNodeId, IEnumerable<T>>();

            while (true)
            {
                if (this.currentPage == null)
                    break;

                var pageEvents = this.currentPage.ToEventsDictionary();

                foreach (var pair in pageEvents)
                {
                    if (result.ContainsKey(pair.Key))
                        ((List<T>)result[pair.Key]).AddRange(pair.Value);
                    else
                        result.Add(pair.Key, new List<T>(pair.Value));
                }

                if (!this.MoveNextPage())
                    break;
            }

            return result;
        }

        /// <summary>
        /// Same forward search as ToEventDictionary(int), but returns all of that page's events per
        /// node.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary(int pageIndex)
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            var result = default(IDictionary<OpcNodeId, IEnumerable<T>>);

            while (true)
            {
                if (this.currentPage == null)
                    break;

                if (this.currentPage.Index == pageIndex)
                    result = this.currentPage.ToEventsDictionary();

                if (this.currentPage.Index >= pageIndex)
                    break;

                if (!this.MoveNextPage())
                    break;
            }

            return result ?? new Dictionary<OpcNodeId, IEnumerable<T>>();
        }

        #endregion Public Methods

        #region Non-Public Members

        /// <summary>
        /// Closing first releases any server continuation points; isDisposed is set even when
        /// disposing is false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // NOTE: Release and close all remaining managed resources by this navigator.
                this.Close();
            }

            this.isDisposed = true;
        }

        #endregion Non-Public Members
    }
}
