using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// One page of events per node as built by the navigator; the dictionary passed in is kept, not
    /// copied.
    /// </summary>
    internal class OpcEventHistoryPage<T>
        : IOpcEventHistoryPage<T>
        where T : OpcEvent
    {
        private int index;
        private IDictionary<OpcNodeId, IEnumerable<T>> events;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventHistoryPage{T}"/> class.
        /// </summary>
        /// <param name="index">The index of the page relative to the root navigator instance.</param>
        /// <param name="events">The collection of historical events used to initialize the page information.</param>
        public OpcEventHistoryPage(int index, IDictionary<OpcNodeId, IEnumerable<T>> events)
        {
            events.To(nameof(events)).NotNull();

            this.index = index;
            this.events = events;
        }


        /// <summary>
        /// Gets a collection of values of the specified <paramref name="nodeId"/>.
        /// </summary>
        public IEnumerable<T> this[OpcNodeId nodeId] =>
            this.events[nodeId];

        /// <summary>
        /// Gets the collection of nodes and events related to them.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> Events =>
            this.events;

        /// <summary>
        /// Gets the index of this page relative to the root navigator instance.
        /// </summary>
        public int Index =>
            this.index;


        /// <summary>
        /// Gets an enumerator that iterates through the events of all nodes in the page.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Node sequences are chained lazily in the dictionary's enumeration order; with no
            // nodes the enumerator is empty.
            var list = default(IEnumerable<T>);

            foreach (var pair in this.events)
            {
                if (list == null)
                {
                    list = pair.Value;
                    continue;
                }

                list = list.Concat(pair.Value);
            }

            return (list ?? Enumerable.Empty<T>()).GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator that iterates through the events of all nodes in the page.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator() =>
            this.GetEnumerator();

        /// <summary>
        /// Clones the current events dictionary having each node as the key and a value as the value.
        /// </summary>
        public IDictionary<OpcNodeId, T> ToEventDictionary()
        {
            var dictionary = new Dictionary<OpcNodeId, T>();

            foreach (var pair in this.events)
            {
                // Only each node's first event is kept; FirstOrDefault gives null for a node with
                // an empty sequence.
                dictionary.Add(pair.Key, pair.Value.FirstOrDefault());
            }

            return dictionary;
        }

        /// <summary>
        /// Clones the current events dictionary having each node as the key and a multiple values as the value.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary()
        {
            // Only the dictionary is copied; the event sequences themselves are shared with this
            // page.
            return new Dictionary<OpcNodeId, IEnumerable<T>>(this.events);
        }
    }
}
