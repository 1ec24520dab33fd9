/*
 * Pages through the historical values of a set of nodes by calling the client's history-read
 * service repeatedly, and keeps each node's continuation point on its own HistoryReadValueId
 * between calls. The constructor fetches the first page at once. MoveNextPage then requests only
 * the nodes that still hold a continuation point, merges the converted results per node into a new
 * page, and closes the navigator when a round yields no values and no continuation point is left.
 * Bad per-node status codes are collected and attached to the dictionaries built by the
 * parameterless ToValueDictionary and ToValuesDictionary. Dispose runs Close and then marks the
 * object unusable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix.Services;
namespace Opc.DaldaNix.Client
{
    class OpcNodeHistoryNavigator<T> : IOpcNodeHistoryNavigator<T>, IEnumerable<T>, IDisposable
        where T : OpcHistoryValue
    {
        /// <summary>
        /// The counter is pre-incremented before each request, so the 1000th attempt throws before
        /// it is sent, leaving at most 999 requests for one page.
        /// </summary>
        private const int MaxPageRequestCount = 1000;

        /// <summary>
        /// Holds the latest bad status per node across all pages; a later bad result for the same
        /// node overwrites the earlier one, and nothing here ever clears the map, not even Close.
        /// </summary>
        private readonly Dictionary<OpcNodeId, StatusCode> badStatus = new Dictionary<OpcNodeId, StatusCode>();
        private OpcClient client;
        private Func<HistoryReadResult, IEnumerable<T>> convertResultCallback;
        private Func<HistoryReadResult, int> countResultCallback;
        private IOpcNodeHistoryPage<T> currentPage;
        private int currentPageRequestCount;
        private OpcReadHistoryDetails details;
        private bool isClosed;
        private bool isDisposed;
        private HistoryReadValueId[] nodes;
        /// <summary>
        /// This is the per-node value limit for one page. When it is null, a page keeps requesting
        /// until every node has run out of continuation points.
        /// </summary>
        private int? pageSize;

        private OpcNodeHistoryNavigator(OpcClient client, OpcReadHistoryDetails details, HistoryReadValueId[] nodes, Func<HistoryReadResult, IEnumerable<T>> convertResultCallback, Func<HistoryReadResult, int> countResultCallback)
        {
            this.client = client;
            this.details = details;
            this.nodes = nodes;
            this.convertResultCallback = convertResultCallback;
            this.countResultCallback = countResultCallback;
            // Only limited OpcReadNodeHistoryDetails set a page size; every other kind of details
            // leaves pageSize null.
            if (details is OpcReadNodeHistoryDetails nodeDetails && !nodeDetails.IsUnlimited)
            {
                this.pageSize = nodeDetails.NumberOfValues;
            }
            // Page 0 is loaded during construction, so service errors surface from Create, and a
            // read that returns no data leaves the navigator already closed with CurrentPage null.
            this.MoveNextPage();
        }

        /// <summary>
        /// Nodes that returned no values on this page have no entry in the page map, so asking for
        /// them goes to a missing key rather than an empty sequence.
        /// </summary>
        public IEnumerable<T> this[OpcNodeId nodeId]
        {
            get
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(typeof(OpcNodeHistoryNavigator<T>).Name);
                }
                if (currentPage == null)
                {
                    return Enumerable.Empty<T>();
                }
                return currentPage[nodeId];
            }
        }

        public OpcClient Client
        {
            get => client;
        }

        public IOpcNodeHistoryPage<T> CurrentPage
        {
            get => currentPage;
        }

        public OpcReadHistoryDetails Details
        {
            get => details;
        }

        public static IOpcNodeHistoryNavigator<T> Create(OpcClient client, OpcReadHistoryDetails details, HistoryReadValueId[] nodes, Func<HistoryReadResult, IEnumerable<T>> convertResultCallback, Func<HistoryReadResult, int> countResultCallback)
        {
            // These checks must run before construction, because the constructor already sends the
            // first read request.
            client.ThrowIfArgumentNull(nameof(client));
            details.ThrowIfArgumentNull(nameof(details));
            nodes.ThrowIfArgumentNull(nameof(nodes));
            convertResultCallback.ThrowIfArgumentNull(nameof(convertResultCallback));
            countResultCallback.ThrowIfArgumentNull(nameof(countResultCallback));
            return new OpcNodeHistoryNavigator<T>(client, details, nodes, convertResultCallback, countResultCallback);
        }

        public void Close()
        {
            // A release request is sent only if some node still holds a continuation point; it
            // reuses the same details and the full nodes array, with ReleaseContinuationPoints
            // set.
            if (nodes.Any(node => node.ContinuationPoint != null))
            {
                OpcReadNodesHistoryRequest arg = new OpcReadNodesHistoryRequest(details, nodes);
                arg.ReleaseContinuationPoints = true;
                ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)client).Invoke(arg);
            }
            currentPage = null;
            currentPageRequestCount = 0;
            // Once closed, MoveNextPage returns false without any request, and the value accessors
            // see no current page.
            isClosed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeof(OpcNodeHistoryNavigator<T>).Name);
            }
            if (currentPage == null)
            {
                return Enumerable.Empty<T>().GetEnumerator();
            }
            return currentPage.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool MoveNextPage()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeof(OpcNodeHistoryNavigator<T>).Name);
            }
            if (isClosed)
            {
                return false;
            }
            currentPageRequestCount = 0;

            // Both maps collect results over several requests within one page; pageCounts gets an
            // entry for every good result, even a count of 0, while pageValues only gets nodes
            // with at least one value.
            Dictionary<OpcNodeId, IEnumerable<T>> pageValues = new Dictionary<OpcNodeId, IEnumerable<T>>();
            Dictionary<OpcNodeId, int> pageCounts = new Dictionary<OpcNodeId, int>();
            HistoryReadValueId[] _pNodes = null;

            if (currentPage == null)
            {
                // The array is copied so that nulling out finished entries below never changes the
                // nodes field, which still has to drive the later pages and Close.
                _pNodes = nodes.ToArray();
            }
            else
            {
                // Later pages resume only the nodes whose last result left a continuation point.
                _pNodes = nodes.
                    Select(node => new { Node = node, node.ContinuationPoint }).
                    Where(entry => entry.ContinuationPoint != null).
                    Select(entry => entry.Node).
                    ToArray();
            }

            // Each round asks again for the nodes that are not yet finished for this page: those
            // with no bad status, a continuation point still held, and the page size not yet
            // reached.
            while (_pNodes.Length > 0)
            {
                if (++this.currentPageRequestCount == MaxPageRequestCount)
                {
                    TranslationInfo arg = new TranslationInfo("ClientApi", "en-US", "Runaway service call for history node values detected.");
                    throw new OpcException(OpcContext.Empty, new ServiceResultException(new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadCommunicationError, "ClientApi", "Runaway service call for history node values detected.", new LocalizedText(arg))));
                }
                // Results are matched to _pNodes by position, so result i belongs to _pNodes[i].
                HistoryReadResultCollection results = ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)client).Invoke(new OpcReadNodesHistoryRequest(details, _pNodes)).Results;
                if (results != null && results.Count != 0)
                {
                    for (int i = 0; i < results.Count; i++)
                    {
                        HistoryReadValueId historyReadValueId = _pNodes[i];
                        OpcNodeId nodeId = (OpcNodeId)historyReadValueId.NodeId;
                        HistoryReadResult historyReadResult = results[i];
                        // For a null or bad result, the continuation point is cleared so the node
                        // is never requested again, and the entry is removed from this round.
                        if (historyReadResult == null || StatusCode.IsBad(historyReadResult.StatusCode))
                        {
                            if (historyReadResult != null)
                            {
                                this.badStatus[nodeId] = historyReadResult.StatusCode;
                            }
                            historyReadValueId.ContinuationPoint = null;
                            _pNodes[i] = null;
                        }
                        else
                        {
                            // The count comes from the callback and is added to whatever this node
                            // already returned in earlier rounds of the same page.
                            int resultCount = this.countResultCallback.Invoke(historyReadResult);
                            if (pageCounts.ContainsKey(nodeId))
                            {
                                pageCounts[nodeId] += resultCount;
                            }
                            else
                            {
                                pageCounts.Add(nodeId, resultCount);
                            }
                            if (resultCount > 0)
                            {
                                IEnumerable<T> enumerable = null;
                                // Values from several rounds are joined lazily with Concat rather
                                // than copied.
                                IEnumerable<T> second = this.convertResultCallback.Invoke(historyReadResult);
                                if (pageValues.TryGetValue(nodeId, out enumerable))
                                {
                                    pageValues[nodeId] = enumerable.Concat(second);
                                }
                                else
                                {
                                    pageValues.Add(nodeId, second);
                                }
                            }
                            byte[] continuationPoint = historyReadResult.ContinuationPoint;
                            // The continuation point is written back to the shared
                            // HistoryReadValueId, so both the next round and the next page resume
                            // from it.
                            historyReadValueId.ContinuationPoint = continuationPoint;
                            if (continuationPoint == null)
                            {
                                _pNodes[i] = null;
                            }
                            // Example: with pageSize 10, rounds returning 6 and then 5 values give
                            // 11 ≥ 10. The node stops for this page but keeps its continuation
                            // point for the next page, so a page can go over pageSize.
                            if (this.pageSize.HasValue && pageCounts[nodeId] >= this.pageSize)
                            {
                                _pNodes[i] = null;
                            }
                        }
                    }
                    // Compaction drops the finished nodes; once the array is empty, the while loop
                    // ends.
                    _pNodes = _pNodes.Where(node => node != null).ToArray();
                }
                else
                {
                    // A null or empty result collection ends the page at once, even if some nodes
                    // are not finished.
                    break;
                }
            }

            // All on an empty map is true, so a round in which every result was bad also counts as
            // having no values.
            bool noValues = pageCounts.Values.All(count => count == 0);
            bool hasContinuationPoints = nodes.Any(node => node.ContinuationPoint != null);
            if (noValues && !hasContinuationPoints)
            {
                Close();
            }
            else
            {
                // Page indexes count up from 0. A page with no values is still created when
                // continuation points remain.
                int index = 0;
                if (currentPage != null)
                {
                    index = currentPage.Index + 1;
                }
                currentPage = new OpcNodeHistoryPage<T>(index, pageValues);
            }

            return currentPage != null;
        }

        /// <summary>
        /// Returns the first value per node of the current page only, without moving to another
        /// page, together with the collected bad statuses.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToValueDictionary()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeof(OpcNodeHistoryNavigator<T>).Name);
            }
            if (currentPage == null)
            {
                return new OpcNodeHistoryDictionary<T>(new Dictionary<OpcNodeId, T>(), this.badStatus);
            }
            return new OpcNodeHistoryDictionary<T>(currentPage.ToValueDictionary(), this.badStatus);
        }

        /// <summary>
        /// Moves forward only: from page 0 with pageIndex 2, it calls MoveNextPage twice. If the
        /// current index is already past pageIndex, or the pages run out first, the result is an
        /// empty dictionary, which has no bad statuses attached.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToValueDictionary(int pageIndex)
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeof(OpcNodeHistoryNavigator<T>).Name);
            }
            IDictionary<OpcNodeId, T> result = null;
            do
            {
                if (currentPage == null)
                {
                    break;
                }
                if (currentPage.Index == pageIndex)
                {
                    result = currentPage.ToValueDictionary();
                }
            } while (currentPage.Index < pageIndex && MoveNextPage());
            return result ?? new Dictionary<OpcNodeId, T>();
        }

        /// <summary>
        /// Reads every remaining page starting from the current one and appends each node's values
        /// to one list. The loop only stops when MoveNextPage returns false, so the navigator ends
        /// up closed.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeof(OpcNodeHistoryNavigator<T>).Name);
            }
            Dictionary<OpcNodeId, IEnumerable<T>> result = new Dictionary<OpcNodeId, IEnumerable<T>>();
            do
            {
                if (currentPage == null)
                {
                    break;
                }
                foreach (KeyValuePair<OpcNodeId, IEnumerable<T>> item in currentPage.ToValuesDictionary())
                {
                    if (result.ContainsKey(item.Key))
                    {
                        ((List<T>)result[item.Key]).AddRange(item.Value);
                    }
                    else
                    {
                        result.Add(item.Key, new List<T>(item.Value));
                    }
                }
            } while (MoveNextPage());
            return new OpcNodeHistoryDictionary<IEnumerable<T>>(result, this.badStatus);
        }

        /// <summary>
        /// Uses the same forward-only walk as ToValueDictionary(int), but returns that page's full
        /// value sequences.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary(int pageIndex)
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeof(OpcNodeHistoryNavigator<T>).Name);
            }
            IDictionary<OpcNodeId, IEnumerable<T>> result = null;
            do
            {
                if (currentPage == null)
                {
                    break;
                }
                if (currentPage.Index == pageIndex)
                {
                    result = currentPage.ToValuesDictionary();
                }
            } while (currentPage.Index < pageIndex && MoveNextPage());
            return result ?? new Dictionary<OpcNodeId, IEnumerable<T>>();
        }

        /// <summary>
        /// Close runs only when disposing is true, but isDisposed is set in both cases. After that,
        /// all accessors except Client, CurrentPage and Details throw ObjectDisposedException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            isDisposed = true;
        }
    }
}
