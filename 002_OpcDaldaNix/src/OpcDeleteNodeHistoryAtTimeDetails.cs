using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// An OPC UA history update command for deleting recorded values in the historian
    /// of the values at the specified times.
    /// </summary>
    public class OpcDeleteNodeHistoryAtTimeDetails
        : OpcUpdateNodeHistoryDetails
        , IOpcContainer<Opc.Ua.DeleteAtTimeDetails>
    {
        private readonly Opc.Ua.DeleteAtTimeDetails content;
        private DateTime endTime;
        private DateTime startTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="nodeId">The object node id.</param>
        /// <param name="time">The time to delete the value for.</param>
        public OpcDeleteNodeHistoryAtTimeDetails(OpcNodeId nodeId, DateTime time)
            : this(nodeId, new[] { time })
        { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="nodeId">The object node id.</param>
        /// <param name="times">The times to delete the values for.</param>
        public OpcDeleteNodeHistoryAtTimeDetails(OpcNodeId nodeId, IEnumerable<DateTime> times)
            : this(new Opc.Ua.DeleteAtTimeDetails())
        {
            // The times are copied into the stack structure before InitializeTimes runs. Otherwise
            // the start and end times would still reflect the empty list set by the delegated
            // constructor.
            ArgumentGuard.NotNull(nodeId, ResourceStringCache.Lookup(414794845), false);

            // Set and resolve node id.
            NodeId = nodeId;
            
            // Copy over the requested times.
            content.ReqTimes.AddRange(times);

            // Determine the start and end times for this request.
            InitializeTimes();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="nodeId">The object node id.</param>
        /// <param name="times">The times to delete the values for.</param>
        public OpcDeleteNodeHistoryAtTimeDetails(OpcNodeId nodeId, params DateTime[] times)
            // Delegate to other constructor.
            : this(nodeId, (IEnumerable<DateTime>)times)
        { }

        /// <summary>
        /// The stack structure is shared, not copied. Later changes to its ReqTimes are not
        /// reflected in StartTime and EndTime until they are recomputed.
        /// </summary>
        internal OpcDeleteNodeHistoryAtTimeDetails(Opc.Ua.DeleteAtTimeDetails value)
            : base(value)
        {
            content = value;

            // Determine the start and end times for this request.
            InitializeTimes();
        }

        Opc.Ua.DeleteAtTimeDetails IOpcContainer<Opc.Ua.DeleteAtTimeDetails>.Content
        {
            get { return content; }
        }

        /// <summary>
        /// Gets the end time for the request which is the time of the last delete modified.
        /// </summary>
        public DateTime EndTime
        {
            get { return endTime; }
        }

        /// <summary>
        /// Gets the start time for the request which is the time of the first delete modified.
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
        }

        /// <summary>
        /// Gets the times to delete values for.
        /// </summary>
        public IEnumerable<DateTime> Times
        {
            get { return content.ReqTimes; }
        }

        /// <summary>
        /// Computes the minimum and maximum of the requested times. For times 10:00, 08:00 and
        /// 09:00, the start is 08:00 and the end is 10:00.
        /// </summary>
        private void InitializeTimes()
        {
            startTime = DateTime.MaxValue;
            endTime = DateTime.MinValue;

            for (int i = 0; i < content.ReqTimes.Count; i++)
            {
                var time = content.ReqTimes[i];

                if (startTime > time)
                {
                    startTime = time;
                }

                if (endTime < time)
                {
                    endTime = time;
                }
            }

            // Check if we do not have any times, we perform an unbounded
            // request by setting the start and end default to min and max values.
            if (startTime == DateTime.MaxValue)
            {
                // An empty list leaves the sentinels untouched. The range then becomes MinValue to
                // MaxValue, which is unbounded.
                startTime = DateTime.MinValue;
            }

            if (endTime == DateTime.MinValue)
            {
                endTime = DateTime.MaxValue;
            }
        }
    }
}
