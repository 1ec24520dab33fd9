using Opc.DaldaNix.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Defines a generic implementation of the <see cref="IOpcEventHistoryNavigator{T}"/> interface for
    /// forward-only event historical data navigation using a specific client.
    /// </summary>
    /// <seealso cref="IOpcEventHistoryNavigator{T}" />
    internal class OpcEventHistoryNavigator<T>
        : IOpcEventHistoryNavigator<T>
        where T : OpcEvent
    {
        /// <summary>
        /// Limits requests per page; the pre-increment is compared for equality, so the 1000th
        /// request throws before it is sent and at most 999 are issued per page.
        /// </summary>
        private const int MaxPageRequestCount = 1000;
        private OpcClient client;
        private Func<Opc.Ua.HistoryReadResult, IEnumerable<T>> convertResultCallback;
        private Func<Opc.Ua.HistoryReadResult, int> countResultCallback;
        private IOpcEventHistoryPage<T> currentPage;
        private int currentPageRequestCount;
        private OpcReadEventHistoryDetails details;
        private bool isClosed;
        private bool isDisposed;
        /// <summary>
        /// These objects are shared with every request; continuation points written onto them
        /// persist across pages and are what Close and MoveNextPage inspect.
        /// </summary>
        private Opc.Ua.HistoryReadValueId[] nodes;
        /// <summary>
        /// Null means no per-node limit, and a node is then requested until it has no continuation
        /// point.
        /// </summary>
        private int? pageSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventHistoryNavigator{T}"/> class.
        /// </summary>
        /// <param name="client">A <see cref="OpcClient"/> object used for historical event navigation.</param>
        /// <param name="details">The event details used to invoke the request on the specified client.</param>
        /// <param name="nodes">The list of nodes used to invoke the request on the specified client.</param>
        /// <param name="convertResultCallback">
        /// A callback invoked for each result in order to convert the response into a managed collection.
        /// </param>
        /// <param name="countResultCallback">
        /// A callback invoked for each result in order to calculate the number
        /// of elements in the response.
        /// </param>
        private OpcEventHistoryNavigator(
            OpcClient client,
            OpcReadEventHistoryDetails details,
            Opc.Ua.HistoryReadValueId[] nodes,
            Func<Opc.Ua.HistoryReadResult, IEnumerable<T>> convertResultCallback,
            Func<Opc.Ua.HistoryReadResult, int> countResultCallback
            )
        {
            // Construction already issues the first page's requests, so it can throw and can leave
            // the navigator closed when no node returns events.
            this.client = client;
            this.details = details;
            this.nodes = nodes;
            this.convertResultCallback = convertResultCallback;
            this.countResultCallback = countResultCallback;

            // the number of events requested limits
            // the number of events per node on a page
            if (details != null && !details.IsUnlimited)
            {
                // A node stops being requested once its running count on a page reaches this, but
                // each response is counted whole, so a page can exceed it: with 100 and responses
                // of 60 then 50, the page holds 110 events for that node.
                this.pageSize = details.NumberOfEvents;
            }

            // populate for the first time
            this.MoveNextPage();
        }


        /// <summary>
        /// Gets a collection of event values of the specified <paramref name="nodeId"/>.
        /// </summary>
        public IEnumerable<T> this[OpcNodeId nodeId] =>
            this.isDisposed ? throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name)
                : this.currentPage == null ? Enumerable.Empty<T>() : this.currentPage[nodeId];

        /// <summary>
        /// Gets the client instance used for communication.
        /// </summary>
        public OpcClient Client =>
            this.client;

        /// <summary>
        /// Gets the current page of events on this navigator.
        /// </summary>
        public IOpcEventHistoryPage<T> CurrentPage =>
            this.currentPage;

        /// <summary>
        /// Gets the details information used for each underlying client service request.
        /// </summary>
        public OpcReadEventHistoryDetails Details =>
            this.details;


        /// <summary>
        /// Gets a new instance of this class for forward-only historical event navigation.
        /// </summary>
        /// <param name="client">A <see cref="OpcClient"/> object used for historical event navigation.</param>
        /// <param name="details">The event details used to invoke the request on the specified client.</param>
        /// <param name="nodes">The collection of nodes used to invoke the request on the specified client.</param>
        /// <param name="convertResultCallback">
        /// A callback invoked for each result in order to convert the response into a managed collection.
        /// </param>
        /// <param name="countResultCallback">
        /// A callback invoked for each result in order to calculate the number
        /// of elements in the response.
        /// </param>
        /// <returns>Returns a <see cref="IOpcEventHistoryNavigator{T}"/> instance containing event data.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="client"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException">The <paramref name="details"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException">The <paramref name="nodes"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException">The <paramref name="convertResultCallback"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException">The <paramref name="countResultCallback"/> is <c>null</c>.</exception>
        public static IOpcEventHistoryNavigator<T> Create(
            OpcClient client,
            OpcReadEventHistoryDetails details,
            Opc.Ua.HistoryReadValueId[] nodes,
            Func<Opc.Ua.HistoryReadResult, IEnumerable<T>> convertResultCallback,
            Func<Opc.Ua.HistoryReadResult, int> countResultCallback
            )
        {
            // Checked here because the private constructor checks nothing and sends requests
            // immediately.
            client.To(nameof(client)).NotNull();
            details.To(nameof(details)).NotNull();
            nodes.To(nameof(nodes)).NotNull();
            convertResultCallback.To(nameof(convertResultCallback)).NotNull();
            countResultCallback.To(nameof(countResultCallback)).NotNull();

            return new OpcEventHistoryNavigator<T>(client, details, nodes, convertResultCallback, countResultCallback);
        }


        /// <summary>
        /// Closes the navigator by releasing all required resources.
        /// </summary>
        public void Close()
        {
            // release continuation points as
            // we are manually closing the navigation
            if (this.nodes.Any(node => node.ContinuationPoint != null))
            {
                // The request lists every node, with ReleaseContinuationPoints set so the server
                // frees the points it holds instead of returning data.
                var request = new OpcReadEventsHistoryRequest(this.details, this.nodes)
                {
                    ReleaseContinuationPoints = true
                };
                ((IOpcService<OpcReadEventsHistoryResponse, OpcReadEventsHistoryRequest>)this.client).Invoke(request);
            }

            // From here on MoveNextPage returns false and enumeration yields nothing.
            this.currentPage = null;
            this.currentPageRequestCount = 0;
            this.isClosed = true;
        }

        /// <summary>
        /// Closes the navigator and releases all resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection of nodes with event values.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator() =>
            this.isDisposed ? throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name) :
            this.currentPage == null ? ((IEnumerable<T>)Array.Empty<T>()).GetEnumerator() : this.currentPage.GetEnumerator();

        /// <summary>
        /// Returns an enumerator that iterates through the collection of nodes with event values.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator() =>
            this.GetEnumerator();

        /// <summary>
        /// Invokes the next request for new data available.
        /// </summary>
        /// <returns>true if there are still more pages to navigate, false otherwise, or after closing the navigator.</returns>
        public bool MoveNextPage()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            // A closed navigator reports no further pages without sending any request.
            if (this.isClosed) return false;

            // The request limit applies per page, so it restarts on every call.
            this.currentPageRequestCount = 0;

            // we need to clear the dictionary on MoveNext
            var eventsByNode = new Dictionary<OpcNodeId, IEnumerable<T>>();

            // we need to count events, then control is we need to close this navigator
            var eventsCountByNode = new Dictionary<OpcNodeId, int>();

            // start requesting using all nodes as possible
            var requestNodes = default(Opc.Ua.HistoryReadValueId[]);

            // use all nodes if this is our first
            if (this.currentPage == null)
            {
                // Copied so that nulling entries below marks nodes as finished without altering
                // this.nodes.
                requestNodes = this.nodes.ToArray();
            }

            // or select all nodes with at least a single
            // continuation point
            else
            {
                // Later pages ask only for nodes still holding a continuation point.
                requestNodes = this.nodes
                    .Select(node => new { node = node, cp = node.ContinuationPoint })
                    .Where(ar => ar.cp != null)
                    .Select(ar => ar.node)
                    .ToArray();
            }

            // Repeats within one page until every node has finished, failed or reached pageSize.
            while (requestNodes.Length > 0)
            {
                // ensure we haven't made an infinite requests or loop!
                if (++this.currentPageRequestCount == MaxPageRequestCount)
                {
                    var translationInfo = new Opc.Ua.TranslationInfo(OpcErrors.BadUnexpectedError, "EventHistoryNavigator.cs", "Unable to request additional data. Consider increasing the number of requests on OpcEventHistoryPage class.");
                    var serviceResult = new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadCommunicationError, OpcErrors.BadUnexpectedError, MC.Q(-2143192418), new Opc.Ua.LocalizedText(translationInfo));
                    throw new OpcException(OpcContext.Empty, new Opc.Ua.ServiceResultException(serviceResult));
                }

                var request = new OpcReadEventsHistoryRequest(this.details, requestNodes);
                var response = ((IOpcService<OpcReadEventsHistoryResponse, OpcReadEventsHistoryRequest>)this.client).Invoke(request);

                var results = response.Results;
                if (results != null && results.Count > 0)
                {
                    // Results are matched to requestNodes by position, which relies on the
                    // response keeping request order and having no more entries than requests.
                    for (var i = 0; i < results.Count; i++)
                    {
                        // mark each request that has
                        // bad results to avoid resubmission
                        var requestNode = requestNodes[i];
                        var nodeId = (OpcNodeId)requestNode.NodeId;

                        // A null or bad result drops the node and its continuation point, and no
                        // count is recorded for it.
                        var result = results[i];
                        if (result == null ||
                            Opc.Ua.StatusCode.IsBad(result.StatusCode))
                        {
                            // use this object as a "marker" this will
                            // be evaluated later in the loop!
                            requestNode.ContinuationPoint = null;
                            requestNodes[i] = null;
                            continue;
                        }

                        // count the number of elements on this result
                        var count = this.countResultCallback(result);

                        // increment the counter for total count
                        if (eventsCountByNode.ContainsKey(nodeId))
                        {
                            // Counts add up over the repeated requests of one page, so pageSize is
                            // compared with the page total.
                            eventsCountByNode[nodeId] += count;
                        }
                        else
                        {
                            eventsCountByNode.Add(nodeId, count);
                        }

                        if (count > 0)
                        {
                            // A node returning zero events gets a count but no entry in
                            // eventsByNode, so the page has no key for it and indexing by it
                            // throws KeyNotFoundException.
                            var events = default(IEnumerable<T>);

                            // convert this response to a collection of .NET
                            // reference by calling a custom function
                            var rangeEvents = this.convertResultCallback(result);

                            // add new bulk or concat with a previously
                            // created collection
                            if (eventsByNode.TryGetValue(nodeId, out events))
                            {
                                // Concat is lazy; the page stores a deferred chain of converted
                                // results, not a materialized list.
                                eventsByNode[nodeId] = events.Concat(rangeEvents);
                            }
                            else
                            {
                                eventsByNode.Add(nodeId, rangeEvents);
                            }
                        }

                        // save continuation point for the next request
                        // in case it's available
                        var continuationPoint = result.ContinuationPoint;
                        // Written onto the shared node object, so the next page and Close see it
                        // even after requestNodes drops this entry.
                        requestNode.ContinuationPoint = continuationPoint;

                        // if we got no continuation point
                        // mark this node as complete and leave
                        if (continuationPoint == null)
                        {
                            requestNodes[i] = null;
                        }

                        // if we have a max count per node
                        // check that we got enough events
                        if (this.pageSize != null &&
                            eventsCountByNode[nodeId] >= this.pageSize)
                        {
                            requestNodes[i] = null;
                        }
                    }

                    // remove all nodes failing from the requests
                    // so we don't request new data
                    requestNodes = requestNodes.Where(node => node != null).ToArray();
                }
                else
                {
                    // leave immediately, as most likely
                    // this request is unsuccessful
                    break;
                }
            }

            // close the navigator as no new events were received
            // and no node owns a continuation point anymore
            // (so no more data)
            var navigationComplete = eventsCountByNode.Values.All(count => count == 0);
            // A page where every node failed has no counts, which All treats as complete. A page
            // with no events while continuation points remain is still published, empty.
            var hasNoContinuationPoints = !this.nodes.Any(node => node.ContinuationPoint != null);
            if (navigationComplete && hasNoContinuationPoints)
            {
                // Reached only when no continuation point remains, so Close sends no release
                // request here.
                this.Close();
            }
            else
            {
                var index = 0;

                if (this.currentPage != null)
                {
                    // Page indexes run 0, 1, 2 and onward in the order pages are fetched.
                    index = this.currentPage.Index + 1;
                }

                this.currentPage = new OpcEventHistoryPage<T>(index, eventsByNode);
            }

            // False only once the navigator has closed.
            return this.currentPage != null;
        }

        /// <summary>
        /// Converts the current page reference to a dictionary.
        /// </summary>
        /// <returns>Returns 
        /// The collection of nodes identified by the "Node ID" key and a single value element.
        /// If the results contain no data, the dictionary will be empty.
        /// </returns>
        public IDictionary<OpcNodeId, T> ToEventDictionary()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            // Keeps only the first event per node; a closed navigator yields an empty dictionary.
            return this.currentPage?
                .ToEventDictionary() ?? new Dictionary<OpcNodeId, T>();
        }

        /// <summary>
        /// Converts the page reference related to the <paramref name="pageIndex"/> specified to a dictionary.
        /// </summary>
        /// <returns>Returns 
        /// The collection of nodes identified by the "Node ID" key and a single value element.
        /// If the results contain no data, the dictionary will be empty.
        /// </returns>
        public IDictionary<OpcNodeId, T> ToEventDictionary(int pageIndex)
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            // Navigation is forward-only: a page already passed yields an empty dictionary, and
            // seeking a later page consumes the pages in between and may close the navigator.
            IDictionary<OpcNodeId, T> found = null;
            while (this.currentPage != null)
            {
                if (this.currentPage.Index == pageIndex)
                {
                    found = this.currentPage.ToEventDictionary();
                    break;
                }

                if (this.currentPage.Index > pageIndex)
                {
                    break;
                }

                if (!this.MoveNextPage())
                {
                    break;
                }
            }

            return found ?? new Dictionary<OpcNodeId, T>();
        }

        /// <summary>
        /// Converts all pages, starting with the current page, to a dictionary.
        /// </summary>
        /// <returns>Returns 
        /// The collection of nodes identified by the "Node ID" key and a multi value element.
        /// If the results contain no data, the dictionary will be empty.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            // Drains every remaining page; afterwards the navigator is closed and CurrentPage is
            // null.
            var result = new Dictionary<OpcNodeId, IEnumerable<T>>();

            while (this.currentPage != null)
            {
                var nodes = this.currentPage.ToEventsDictionary();

                foreach (var pair in nodes)
                {
                    if (result.ContainsKey(pair.Key))
                    {
                        // The cast holds because every value in result is a List<T> created below;
                        // copying into lists also materializes each page's deferred sequences.
                        var values = (List<T>)result[pair.Key];
                        values.AddRange(pair.Value);
                    }
                    else
                    {
                        result.Add(pair.Key, new List<T>(pair.Value));
                    }
                }

                if (!this.MoveNextPage())
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the page reference related to the <paramref name="pageIndex"/> specified to a dictionary.
        /// </summary>
        /// <returns>Returns 
        /// The collection of nodes identified by the "Node ID" key and a multi value element.
        /// If the results contain no data, the dictionary will be empty.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary(int pageIndex)
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(typeof(OpcEventHistoryNavigator<T>).Name);

            // Same forward-only search as the single-value overload, with the same side effects.
            IDictionary<OpcNodeId, IEnumerable<T>> found = null;
            while (this.currentPage != null)
            {
                if (this.currentPage.Index == pageIndex)
                {
                    found = this.currentPage.ToEventsDictionary();
                    break;
                }

                if (this.currentPage.Index > pageIndex)
                {
                    break;
                }

                if (!this.MoveNextPage())
                {
                    break;
                }
            }

            return found ?? new Dictionary<OpcNodeId, IEnumerable<T>>();
        }


        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="OpcEventHistoryNavigator{T}"/> and optionally releases the
        /// managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged
        /// resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closing first may send a release request to the server; afterwards every member
                // except Client, CurrentPage, Details and Close throws ObjectDisposedException.
                this.Close();
            }

            this.isDisposed = true;
        }
    }
}
