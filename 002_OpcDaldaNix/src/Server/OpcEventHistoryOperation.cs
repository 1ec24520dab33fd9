using System;
using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// An event history read that goes on in a later call: the events not yet returned and how many a page holds.
    /// </summary>
    internal sealed class OpcEventHistoryOperation : IOpcContinuableOperation, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventHistoryOperation"/> class.
        /// </summary>
        /// <param name="numberOfEvents">The number of events a page holds.</param>
        /// <param name="historyEnumerator">The event fields; its current entry is the next one to return.</param>
        public OpcEventHistoryOperation(int numberOfEvents, IEnumerator<Variant[]> historyEnumerator)
        {
            this.NumberOfEvents = numberOfEvents;
            this.HistoryEnumerator = historyEnumerator;
        }

        #endregion

        #region Properties

        /// <inheritdoc />
        public byte[] ContinuationPoint { get; set; }

        /// <summary>
        /// Gets the event fields; its current entry is the next one to return.
        /// </summary>
        public IEnumerator<Variant[]> HistoryEnumerator { get; }

        /// <summary>
        /// Gets the number of events a page holds.
        /// </summary>
        public int NumberOfEvents { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the events not yet returned.
        /// </summary>
        public void Dispose()
        {
            this.HistoryEnumerator?.Dispose();
        }

        #endregion
    }
}
