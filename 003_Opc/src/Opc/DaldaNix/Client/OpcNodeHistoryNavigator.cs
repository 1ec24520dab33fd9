using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Navigates the pages of historical values read from an OPC server for a set of nodes
    /// using the OPC history read operation and its continuation points.
    /// </summary>
    internal class OpcNodeHistoryNavigator<T> : IOpcNodeHistoryNavigator<T>, IEnumerable<T>, IEnumerable, IDisposable
        where T : OpcHistoryValue
    {
        private const int MaxPageRequestCount = 1000;

        private readonly Dictionary<OpcNodeId, StatusCode> badStatus = new Dictionary<OpcNodeId, StatusCode>();

        private OpcClient client;

        private Func<HistoryReadResult, IEnumerable<T>> convertResultCallback;
        private Func<HistoryReadResult, Int32> countResultCallback;

        private IOpcNodeHistoryPage<T> currentPage;
        private Int32 currentPageRequestCount;

        private OpcReadHistoryDetails details;

        private Boolean isClosed;
        private Boolean isDisposed;

        private HistoryReadValueId[] nodes;
        private Int32? pageSize;

        private OpcNodeHistoryNavigator(OpcClient client, OpcReadHistoryDetails details, HistoryReadValueId[] nodes, Func<HistoryReadResult, IEnumerable<T>> convertResultCallback, Func<HistoryReadResult, Int32> countResultCallback)
        {
            this.client = client;
            this.details = details;
            this.nodes = nodes;
            this.convertResultCallback = convertResultCallback;
            this.countResultCallback = countResultCallback;

            // Only node history details can carry a value limit; with any other details, or an
            // unlimited read, pageSize stays null and a page holds everything until the
            // continuation points run out.
            if (this.details is OpcReadNodeHistoryDetails historyDetails)
            {
                if (!historyDetails.IsUnlimited)
                {
                    this.pageSize = historyDetails.NumberOfValues;
                }
            }

            // The first page is read right away, so creating a navigator already sends history
            // requests, and it can close at once when no values exist.
            this.MoveNextPage();
        }

        public IEnumerable<T> this[OpcNodeId nodeId]
        {
            get
            {
                this.ThrowIfDisposed();

                if (this.currentPage == null)
                {
                    return new T[0];
                }

                return this.currentPage[nodeId];
            }
        }

        public OpcClient Client => this.client;

        /// <summary>
        /// Gets the current page in the series of pages that have been read.
        /// If no pages have been read then this value is null.
        /// </summary>
        public IOpcNodeHistoryPage<T> CurrentPage => this.currentPage;

        public OpcReadHistoryDetails Details => this.details;

        public static IOpcNodeHistoryNavigator<T> Create(OpcClient client, OpcReadHistoryDetails details, HistoryReadValueId[] nodes, Func<HistoryReadResult, IEnumerable<T>> convertResultCallback, Func<HistoryReadResult, Int32> countResultCallback)
        {
            Guard.ArgumentNotNull(client, nameof(client));
            Guard.ArgumentNotNull(details, nameof(details));
            Guard.ArgumentNotNull(nodes, nameof(nodes));
            Guard.ArgumentNotNull(convertResultCallback, nameof(convertResultCallback));
            Guard.ArgumentNotNull(countResultCallback, nameof(countResultCallback));

            return new OpcNodeHistoryNavigator<T>(client, details, nodes, convertResultCallback, countResultCallback);
        }

        public void Close()
        {
            // Sends one request with ReleaseContinuationPoints set so the server frees what it
            // holds for unfinished reads. When no node has a continuation point, no request is
            // sent. The response is discarded.
            if (nodes.Any(node => node.ContinuationPoint != null))
            {
                var request = new OpcReadNodesHistoryRequest(details, this.nodes);
                request.ReleaseContinuationPoints = true;

                _ = ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this.client).Invoke(request);
            }

            this.currentPage = null;
            this.currentPageRequestCount = 0;
            // Once closed, MoveNextPage always returns false, and the indexer fails because no
            // current page is left.
            this.isClosed = true;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting
        /// unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(disposing: true);
        }

        public IEnumerator<T> GetEnumerator()
        {
            this.ThrowIfDisposed();

            if (this.currentPage == null)
            {
                return ((IEnumerable<T>)new T[0]).GetEnumerator();
            }

            return this.currentPage.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        /// <summary>
        /// Moves to the next page in the series of history values. This method
        /// will issue the OPC history read operation for the nodes which still have continuation points.
        /// </summary>
        public Boolean MoveNextPage()
        {
            this.ThrowIfDisposed();

            if (this.isClosed)
            {
                return false;
            }

            this.currentPageRequestCount = 0;

            var nextNodeIds = new HistoryReadValueId[0];

            var nextNodeValues = new Dictionary<OpcNodeId, IEnumerable<T>>();
            var nextNodeCounts = new Dictionary<OpcNodeId, Int32>();

            // Get the nodes to include in the next request. When no current page is
            // present, all of the original set is included. Otherwise, just the ones
            // that have continuation points are included.
            if (this.currentPage == null)
            {
                nextNodeIds = this.nodes.ToArray();
            }
            else
            {
                nextNodeIds = this.nodes
                    .Select(node => new { Node = node, ContinuationPoint = node.ContinuationPoint })
                    .Where(node => node.ContinuationPoint != null)
                    .Select(node => node.Node)
                    .ToArray();
            }

            while (nextNodeIds.Length > 0)
            {
                // Bounds the number of requests within one page. The check runs before the
                // request, so at most 999 requests are sent for a single page before this throws;
                // the counter restarts at zero on every MoveNextPage call.
                if (++this.currentPageRequestCount == MaxPageRequestCount)
                {
                    var translation = new TranslationInfo(
                        "BadCommunicationError", "en-US", "The maximum number of history page requests has been reached.");

                    throw new OpcException(OpcContext.Empty, new ServiceResultException(new ServiceResult(
                        StatusCodes.BadCommunicationError, "BadCommunicationError", "http://opcfoundation.org/UA/", new LocalizedText(translation))));
                }

                var result = ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this.Client).Invoke(
                    new OpcReadNodesHistoryRequest(this.details, nextNodeIds)).Results;

                // A null or empty result set ends the loop, leaving the nodes' continuation points
                // as they are.
                if (result == null ||
                    result.Count == 0)
                {
                    break;
                }

                // Results are matched to requested nodes by position, so result i belongs to
                // nextNodeIds[i]; nulling an entry here keeps the positions aligned until the
                // array is compacted after the loop.
                for (Int32 i = 0; i < result.Count; i++)
                {
                    var node = nextNodeIds[i];
                    var nodeId = node.NodeId;

                    var resultValue = result[i];

                    // A null or bad result ends paging for that node: its continuation point is
                    // dropped so neither later pages nor Close ask the server about it again. Only
                    // non-null bad codes are kept in badStatus, and a later bad result for the
                    // same node overwrites the earlier one.
                    if (resultValue == null ||
                        StatusCode.IsBad(resultValue.StatusCode))
                    {
                        if (resultValue != null)
                        {
                            badStatus[nodeId] = resultValue.StatusCode;
                        }

                        node.ContinuationPoint = null;
                        nextNodeIds[i] = null;

                        continue;
                    }

                    var countValue = this.countResultCallback(resultValue);
                    // Counts are summed per node across all requests for this page, because the
                    // server may return a node's values in several smaller chunks.
                    if (nextNodeCounts.ContainsKey(nodeId))
                    {
                        nextNodeCounts[nodeId] += countValue;
                    }
                    else
                    {
                        nextNodeCounts.Add(nodeId, countValue);
                    }

                    // Values are converted only when the count is positive, so a node whose
                    // results were all empty has a count entry but no value entry, and indexing
                    // the page by that node throws.
                    if (countValue > 0)
                    {
                        IEnumerable<T> currentValue = null;

                        var newValue = this.convertResultCallback(resultValue);
                        if (nextNodeValues.TryGetValue(nodeId, out currentValue))
                        {
                            // Concat defers its work, so each chunk is chained lazily and the
                            // callbacks' results are read only when the page is enumerated.
                            nextNodeValues[nodeId] = currentValue.Concat(newValue);
                        }
                        else
                        {
                            nextNodeValues.Add(nodeId, newValue);
                        }
                    }

                    var value = resultValue.ContinuationPoint;
                    node.ContinuationPoint = value;

                    if (value == null)
                    {
                        nextNodeIds[i] = null;
                    }

                    // With a page size set, a node leaves this page once its summed count reaches
                    // the limit, even if it still has a continuation point. The point stays on the
                    // node so the next MoveNextPage resumes it. Example: a page size of 100 with
                    // server replies of 60 and 50 stops after the second reply, with 110 values on
                    // the page.
                    if (this.pageSize != null)
                    {
                        if (nextNodeCounts[nodeId] >= this.pageSize)
                        {
                            nextNodeIds[i] = null;
                        }
                    }
                }

                // remove nulls
                nextNodeIds = nextNodeIds.Where(node => node != null).ToArray();
            }

            // The page is dropped and the navigator closed only when no values were read and no
            // node has a continuation point left. A page of zero values is still produced while
            // some node holds a continuation point. All returns true on an empty count set, so
            // when every result was bad or empty this check passes.
            var nextNodeCountsExhausted = nextNodeCounts.Values.All(count => count == 0);
            var currentNodeContinuationPointsExhausted = this.nodes.Any(node => node.ContinuationPoint != null) != true;

            if (nextNodeCountsExhausted && // no values read
                currentNodeContinuationPointsExhausted) // no continuation points read
            {
                this.Close();
            }
            else
            {
                var currentIndex = 0;
                if (this.currentPage != null)
                {
                    // Page indexes count up from zero and go up by one for each page read, giving
                    // the index that ToValueDictionary(pageIndex) looks for.
                    currentIndex = this.currentPage.Index + 1;
                }

                this.currentPage = new OpcNodeHistoryPage<T>(currentIndex, nextNodeValues);
            }

            return this.currentPage != null;
        }

        /// <summary>
        /// Creates a dictionary of the first history value of each node in the current page.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToValueDictionary()
        {
            this.ThrowIfDisposed();

            if (this.currentPage == null)
            {
                return new OpcNodeHistoryDictionary<T>(
                    new Dictionary<OpcNodeId, T>(), this.badStatus);
            }

            return new OpcNodeHistoryDictionary<T>(
                this.currentPage.ToValueDictionary(), this.badStatus);
        }

        /// <summary>
        /// Creates a dictionary of the first history value of each node in the page with the
        /// specified index, reading further pages as needed.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToValueDictionary(Int32 pageIndex)
        {
            this.ThrowIfDisposed();

            IDictionary<OpcNodeId, T> selectedValue = null;
            // Moves forward until the requested index is reached or paging ends. Pages cannot be
            // revisited, so an index lower than the current one gives an empty dictionary, as does
            // an index past the last page.
            do
            {
                if (this.currentPage == null)
                {
                    break;
                }

                if (this.currentPage.Index == pageIndex)
                {
                    selectedValue = this.currentPage.ToValueDictionary();
                }
            }
            // When MoveNextPage closes the navigator, currentPage becomes null and the loop ends
            // through the break at the top.
            while (this.currentPage.Index < pageIndex &&
                this.MoveNextPage() == true);

            return selectedValue ?? new Dictionary<OpcNodeId, T>();
        }

        /// <summary>
        /// Creates a dictionary of all history values of each node, reading all remaining pages.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary()
        {
            this.ThrowIfDisposed();

            var selectedValues = new Dictionary<OpcNodeId, IEnumerable<T>>();
            // Reads every remaining page, starting from the current one. Afterwards the navigator
            // has been closed by MoveNextPage, so only this call holds all the values.
            do
            {
                if (this.currentPage == null)
                {
                    break;
                }

                foreach (var pageValue in this.currentPage.ToValuesDictionary())
                {
                    if (selectedValues.ContainsKey(pageValue.Key) == true)
                    {
                        ((List<T>)selectedValues[pageValue.Key]).AddRange(pageValue.Value);
                    }
                    else
                    {
                        // A fresh List is made for each node so later pages can be appended with
                        // AddRange. The cast above relies on every value here being a List created
                        // at this point.
                        selectedValues.Add(pageValue.Key, new List<T>(pageValue.Value));
                    }
                }
            }
            while (this.MoveNextPage() == true);

            return new OpcNodeHistoryDictionary<IEnumerable<T>>(selectedValues, this.badStatus);
        }

        /// <summary>
        /// Creates a dictionary of the history values of each node in the page with the
        /// specified index, reading further pages as needed.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary(Int32 pageIndex)
        {
            this.ThrowIfDisposed();

            IDictionary<OpcNodeId, IEnumerable<T>> selectedValue = null;
            do
            {
                if (this.currentPage == null)
                {
                    break;
                }

                if (this.currentPage.Index == pageIndex)
                {
                    selectedValue = this.currentPage.ToValuesDictionary();
                }
            }
            while (this.currentPage.Index < pageIndex &&
                this.MoveNextPage() == true);

            return selectedValue ?? new Dictionary<OpcNodeId, IEnumerable<T>>();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the navigator and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Only the disposing path closes, and through it releases server continuation
                // points; without it the navigator is just marked disposed.
                this.Close();
            }

            this.isDisposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(typeof(OpcNodeHistoryNavigator<T>).Name);
            }
        }
    }

    internal class OpcNodeHistoryPage<T> : IOpcNodeHistoryPage<T>, IEnumerable<T>, IEnumerable
        where T : OpcHistoryValue
    {
        private Int32 index;

        private IDictionary<OpcNodeId, IEnumerable<T>> values;

        public OpcNodeHistoryPage(Int32 index, IDictionary<OpcNodeId, IEnumerable<T>> values)
        {
            Guard.ArgumentNotNull(values, nameof(values));

            this.index = index;
            this.values = values;
        }

        /// <summary>
        /// Gets the history values of the node with the specified node ID.
        /// </summary>
        public IEnumerable<T> this[OpcNodeId nodeId] => this.values[nodeId];

        /// <summary>
        /// Gets the index of this page in the series of pages that have been read. The
        /// first page read has an index of zero.
        /// </summary>
        public Int32 Index => this.index;

        /// <summary>
        /// Gets the history values of this page by node ID.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> Values => this.values;

        public IEnumerator<T> GetEnumerator()
        {
            IEnumerable<T> enumerable = null;

            // Puts the values of every node into one sequence, in the dictionary's enumeration
            // order.
            foreach (var value in this.values)
            {
                if (enumerable == null)
                {
                    enumerable = value.Value;
                }
                else
                {
                    enumerable = enumerable.Concat(value.Value);
                }
            }

            return (enumerable ?? Enumerable.Empty<T>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        /// <summary>
        /// Creates a dictionary of the first history value of each node in this page.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToValueDictionary()
        {
            var dictionary = new Dictionary<OpcNodeId, T>();

            foreach (var value in this.values)
            {
                // FirstOrDefault gives null for a node whose sequence is empty.
                dictionary.Add(value.Key, value.Value.FirstOrDefault());
            }

            return dictionary;
        }

        /// <summary>
        /// Creates a dictionary of all history values of each node in this page.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary()
        {
            // A shallow copy: the dictionary is new, but the value sequences are shared with the
            // page.
            return new Dictionary<OpcNodeId, IEnumerable<T>>(this.values);
        }
    }

    internal class OpcNodeInfoEnumerable : IEnumerable<OpcNodeInfo>, IEnumerable
    {
        public OpcNodeInfoEnumerable(OpcNodeInfo node, OpcBrowseDirection direction)
        {
            Guard.ArgumentNotNull(node, nameof(node));

            this.Node = node;
            this.Direction = direction;
        }

        public OpcBrowseDirection Direction { get; }

        public OpcNodeInfo Node { get; }

        public IEnumerator<OpcNodeInfo> GetEnumerator() =>
            new OpcNodeInfoEnumerator(this.Node, this.Direction);

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
