/*
 * Holds one page of event history: its index and a map from each node to that node's events.
 * Enumeration joins every node's events into one sequence. The dictionary methods return either
 * each node's first event or a copy of the whole map.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    internal class OpcEventHistoryPage<T> : IOpcEventHistoryPage<T>
        where T : OpcEvent
    {
        #region Fields

        private int index;

        private IDictionary<OpcNodeId, IEnumerable<T>> events;

        #endregion Fields

        #region Constructors and Destructor

        public OpcEventHistoryPage(int index, IDictionary<OpcNodeId, IEnumerable<T>> events)
        {
            Guard.NotNull(events, "events");

            this.index = index;
            this.events = events;
        }

        #endregion Constructors and Destructor

        #region Public Indexers

        /// <summary>
        /// Uses the map's own indexer, so a node missing from the page behaves however the given
        /// dictionary handles a missing key.
        /// </summary>
        public IEnumerable<T> this[OpcNodeId nodeId]
        {
            get { return this.events[nodeId]; }
        }

        #endregion Public Indexers

        #region Public Properties

        public IDictionary<OpcNodeId, IEnumerable<T>> Events
        {
            get { return this.events; }
        }

        public int Index
        {
            get { return this.index; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Chains the sequences with Concat in the map's enumeration order; an empty map gives an
        /// empty enumerator.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            IEnumerable<T> allEvents = null;

            foreach (var events in this.events)
            {
                if (allEvents == null)
                    allEvents = events.Value;
                else
                    allEvents = allEvents.Concat(events.Value);
            }

            return (allEvents ?? Enumerable.Empty<T>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// A node with an empty sequence maps to null, which is the default for the
        /// OpcEvent-constrained T.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToEventDictionary()
        {
            var events = new Dictionary<OpcNodeId, T>();

            foreach (var pair in this.events)
                events.Add(pair.Key, pair.Value.FirstOrDefault());

            return events;
        }

        public IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary()
        {
            // Copies the map only; the event sequences themselves are shared.
            return new Dictionary<OpcNodeId, IEnumerable<T>>(this.events);
        }

        #endregion Public Methods
    }
}
