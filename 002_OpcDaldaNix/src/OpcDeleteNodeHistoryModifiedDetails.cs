using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// An OPC UA history update command for deleting recorded values of 'previous' values
    /// in the historian.
    /// </summary>
    public class OpcDeleteNodeHistoryModifiedDetails
        : OpcDeleteNodeHistoryDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModifiedDetails" /> class using node identifier.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        public OpcDeleteNodeHistoryModifiedDetails(OpcNodeId nodeId)
            : base(nodeId)
        {
            InitializeModified();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModifiedDetails" /> class using node identifier
        /// and start-time.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="startTime">The start time of the request.</param>
        public OpcDeleteNodeHistoryModifiedDetails(OpcNodeId nodeId, DateTime? startTime)
            : base(nodeId, startTime)
        {
            InitializeModified();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModifiedDetails" /> class using node identifier
        /// and start and end-time.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="startTime">The start time of the request.</param>
        /// <param name="endTime">The end time of the request.</param>
        public OpcDeleteNodeHistoryModifiedDetails(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime)
            : base(nodeId, startTime, endTime)
        {
            InitializeModified();
        }

        internal OpcDeleteNodeHistoryModifiedDetails(Opc.Ua.DeleteRawModifiedDetails content)
            : base(content)
        {
            InitializeModified();
        }
        
        private void InitializeModified()
        {
            // Marks the request as deleting modified values. This runs after the base
            // constructors, so it overrides any flag held by a wrapped structure.
            OpcContainerExtensions.ContentOrDefault((IOpcContainer<Opc.Ua.DeleteRawModifiedDetails>)this).IsDeleteModified = true;
        }
    }
}
