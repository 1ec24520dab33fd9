using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// A history read that goes on in a later call: the values not yet returned and how many a page holds.
    /// </summary>
    internal sealed class OpcHistoryOperation : IOpcContinuableOperation, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcHistoryOperation"/> class.
        /// </summary>
        /// <param name="numberOfValues">The number of values a page holds (0: no limit).</param>
        /// <param name="historyEnumerator">The values; its current value is the next one to return.</param>
        public OpcHistoryOperation(int numberOfValues, IEnumerator<OpcHistoryValue> historyEnumerator)
        {
            this.NumberOfValues = numberOfValues;
            this.HistoryEnumerator = historyEnumerator;
        }

        #endregion

        #region Properties

        /// <inheritdoc />
        public byte[] ContinuationPoint { get; set; }

        /// <summary>
        /// Gets the values; its current value is the next one to return.
        /// </summary>
        public IEnumerator<OpcHistoryValue> HistoryEnumerator { get; }

        /// <summary>
        /// Gets the number of values a page holds.
        /// </summary>
        public int NumberOfValues { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the values not yet returned.
        /// </summary>
        public void Dispose()
        {
            this.HistoryEnumerator?.Dispose();
        }

        #endregion
    }
}
