using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the details of a history update operation to delete node
    /// history values at specific times.
    /// </summary>
    public class OpcDeleteNodeHistoryAtTimeDetails :
        OpcUpdateNodeHistoryDetails,
        IOpcContainer<DeleteAtTimeDetails>
    {
        private readonly DeleteAtTimeDetails _details;
        private DateTime _endTime;
        private DateTime _startTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTimeDetails"/>
        /// class, with the identifier of the node for which history values
        /// should be deleted and the time for the value to delete.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted at the specified time.</param>
        /// <param name="time">The <see cref="DateTime"/> at which the history
        /// value should be deleted.</param>
        public OpcDeleteNodeHistoryAtTimeDetails(OpcNodeId nodeId, DateTime time) :
            this(nodeId, new DateTime[] { time })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTimeDetails"/>
        /// class, with the identifier of the node for which history values
        /// should be deleted and the collection of values to delete times.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted at the specified times.</param>
        /// <param name="times">An <see cref="IEnumerable{T}"/>, where
        /// <c>T</c> is specifically a <see cref="DateTime"/>, containing the
        /// times at which the history values should be deleted.</param>
        public OpcDeleteNodeHistoryAtTimeDetails(OpcNodeId nodeId, IEnumerable<DateTime> times) :
            this(new DeleteAtTimeDetails())
        {
            // Checked after the this(...) chain has already run UpdateTimes on the empty request
            // list.
            Guard.ThrowIfNullDeep(nodeId, "nodeId", false);

            // Setup detail properties.
            this.NodeId = nodeId;
            // A null times sequence is passed on unchecked to AddRange.
            _details.ReqTimes.AddRange(times);
            // Called again because ReqTimes changed after the chained constructor computed the
            // bounds.
            this.UpdateTimes();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTimeDetails"/>
        /// class, with the identifier of the node for which history values
        /// should be deleted and the collection of values to delete times.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted at the specified times.</param>
        /// <param name="times">A <see cref="DateTime"/> array containing the
        /// times at which the history values should be deleted.</param>
        public OpcDeleteNodeHistoryAtTimeDetails(OpcNodeId nodeId, params DateTime[] times) :
            this(nodeId, (IEnumerable<DateTime>)times)
        {
        }

        // Internal API:

        internal OpcDeleteNodeHistoryAtTimeDetails(DeleteAtTimeDetails details) :
            base(details)
        {
            _details = details;
            UpdateTimes();
        }

        // IOpcContainer<DeleteAtTimeDetails> Members:

        DeleteAtTimeDetails IOpcContainer<DeleteAtTimeDetails>.Content
        {
            get { return _details; }
        }

        // Public API:

        /// <summary>
        /// Gets the time for the last value to delete in the collection of
        /// request times.
        /// </summary>
        public DateTime EndTime
        {
            get { return _endTime; }
        }

        /// <summary>
        /// Gets the time for the first value to delete in the collection of
        /// request times.
        /// </summary>
        public DateTime StartTime
        {
            get { return _startTime; }
        }

        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/>, where <c>T</c> is
        /// specifically a <see cref="DateTime"/>, contains the times for the
        /// values to delete.
        /// </summary>
        public IEnumerable<DateTime> Times
        {
            // Returns the live request list, so changes made through it bypass UpdateTimes and
            // leave StartTime and EndTime out of date.
            get { return _details.ReqTimes; }
        }

        private void UpdateTimes()
        {
            // Starts from inverted sentinels so that the first time sets both bounds, e.g. {10:00,
            // 08:00} yields 08:00 to 10:00.
            _startTime = DateTime.MaxValue;
            _endTime   = DateTime.MinValue;

            for (int index = 0; index < _details.ReqTimes.Count; ++index)
            {
                DateTime time = _details.ReqTimes[index];

                if (_startTime > time)
                {
                    _startTime = time;
                }

                if (_endTime < time)
                {
                    _endTime = time;
                }
            }

            // An empty list leaves the sentinels untouched, so both are widened to the full range
            // MinValue to MaxValue.
            if (_startTime == DateTime.MaxValue)
            {
                _startTime = DateTime.MinValue;
            }

            // Also widens EndTime to MaxValue when the only requested time is MinValue.
            if (_endTime == DateTime.MinValue)
            {
                _endTime = DateTime.MaxValue;
            }
        }
    }
}
