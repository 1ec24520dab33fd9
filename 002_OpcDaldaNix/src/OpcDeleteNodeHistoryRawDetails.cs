using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// An OPC UA history update command for deleting recorded values of 'current' value of a node
    /// in the historian.
    /// </summary>
    public class OpcDeleteNodeHistoryRawDetails
        : OpcDeleteNodeHistoryDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryRawDetails" /> class using node identifier.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        public OpcDeleteNodeHistoryRawDetails(OpcNodeId nodeId)
            : base(nodeId)
        {
            InitializeModified();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryRawDetails" /> class using node identifier
        /// and start-time.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="startTime">The start time of the request.</param>
        public OpcDeleteNodeHistoryRawDetails(OpcNodeId nodeId, DateTime? startTime)
            : base(nodeId, startTime)
        {
            InitializeModified();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryRawDetails" /> class using node identifier
        /// and start and end-time.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="startTime">The start time of the request.</param>
        /// <param name="endTime">The end time of the request.</param>
        public OpcDeleteNodeHistoryRawDetails(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime)
            : base(nodeId, startTime, endTime)
        {
            InitializeModified();
        }

        internal OpcDeleteNodeHistoryRawDetails(Opc.Ua.DeleteRawModifiedDetails content)
            : base(content)
        {
            InitializeModified();
        }

        private void InitializeModified()
        {
            // Forces the raw variant, deleting current values, even when the wrapped structure
            // said otherwise.
            OpcContainerExtensions.ContentOrDefault((IOpcContainer<Opc.Ua.DeleteRawModifiedDetails>)this).IsDeleteModified = false;
        }
    }
}
