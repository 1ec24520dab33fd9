using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the details of a history update operation to delete node
    /// history modified values within a time range.
    /// </summary>
    public class OpcDeleteNodeHistoryModifiedDetails :
        OpcDeleteNodeHistoryDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModifiedDetails"/>
        /// class, with the identifier of the node for which the modified
        /// values should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        public OpcDeleteNodeHistoryModifiedDetails(OpcNodeId nodeId) :
            base(nodeId)
        {
            // Each constructor sets the mode last, after the base has prepared the shared details,
            // so it always ends up in modified mode.
            this.ConfigureMode();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModifiedDetails"/>
        /// class, with the identifier of the node for which the modified
        /// values should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        /// <param name="startTime">The <see cref="DateTime"/> from which the
        /// history values should be deleted.</param>
        public OpcDeleteNodeHistoryModifiedDetails(OpcNodeId nodeId, DateTime? startTime) :
            base(nodeId, startTime)
        {
            this.ConfigureMode();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModifiedDetails"/>
        /// class, with the identifier of the node for which the modified
        /// values should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        /// <param name="startTime">The <see cref="DateTime"/> from which the
        /// history values should be deleted.</param>
        /// <param name="endTime">The <see cref="DateTime"/> until which the
        /// history values should be deleted.</param>
        public OpcDeleteNodeHistoryModifiedDetails(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) :
            base(nodeId, startTime, endTime)
        {
            this.ConfigureMode();
        }

        // Internal API:

        internal OpcDeleteNodeHistoryModifiedDetails(DeleteRawModifiedDetails content) :
            base(content)
        {
            // Also forces modified mode on wrapped stack content, overriding its flag.
            this.ConfigureMode();
        }

        // Private API:

        private void ConfigureMode()
        {
            ((IOpcContainer<DeleteRawModifiedDetails>)this).Content.IsDeleteModified = true;
        }
    }
}
