using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A base class for a OPC UA history update command for deleting recorded values in the historian.
    /// </summary>
    public abstract class OpcDeleteNodeHistoryDetails
        : OpcUpdateNodeHistoryDetails
        , IOpcContainer<Opc.Ua.DeleteRawModifiedDetails>
    {
        private readonly Opc.Ua.DeleteRawModifiedDetails content;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryDetails" /> class
        /// using node identifier.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        protected OpcDeleteNodeHistoryDetails(OpcNodeId nodeId)
            : this(new Opc.Ua.DeleteRawModifiedDetails { StartTime = DateTime.MinValue, EndTime = DateTime.MaxValue })
        {
            // The node id is assigned after the base constructor delegation, so it must be
            // validated here.
            ArgumentGuard.NotNull(nodeId, ResourceStringCache.Lookup(414794845), false);

            // Set and resolve node id.
            NodeId = nodeId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryDetails"/> class using node identifier
        /// and start-time.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="startTime">The start time of the request.</param>
        protected OpcDeleteNodeHistoryDetails(OpcNodeId nodeId, DateTime? startTime)
            : this(nodeId)
        {
            // A null start is stored as MinValue, which the StartTime getter reports back as null.
            this.content.StartTime = startTime ?? DateTime.MinValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryDetails"/> class using node identifier
        /// and start and end-time.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="startTime">The start time of the request.</param>
        /// <param name="endTime">The end time of the request.</param>
        protected OpcDeleteNodeHistoryDetails(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime)
            : this(nodeId, startTime)
        {
            this.content.EndTime = endTime ?? DateTime.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryDetails" /> class
        /// usingan internal OPC UA structure.
        /// </summary>
        [CLSCompliant(false)]
        protected internal OpcDeleteNodeHistoryDetails(Opc.Ua.DeleteRawModifiedDetails content)
            : base(content)
        {
            this.content = content;
        }

        Opc.Ua.DeleteRawModifiedDetails IOpcContainer<Opc.Ua.DeleteRawModifiedDetails>.Content
        {
            get { return content; }
        }

        /// <summary>
        /// Gets the end time for the request.
        /// </summary>
        public DateTime? EndTime
        {
            get
            {
                var time = content.EndTime;
                
                // MaxValue serves as the marker for "no end time" and round-trips to null.
                if (time == DateTime.MaxValue)
                {
                    return null;
                }
                
                return time;
            }
            set
            {
                content.EndTime = value ?? DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Gets the start time for the request.
        /// </summary>
        public DateTime? StartTime
        {
            get
            {
                var time = content.StartTime;

                // MinValue serves as the marker for "no start time". An actual start of MinValue
                // therefore also reads as null.
                if (time == DateTime.MinValue)
                {
                    return null;
                }

                return time;
            }
            set
            {
                content.StartTime = value ?? DateTime.MinValue;
            }
        }
    }
}
