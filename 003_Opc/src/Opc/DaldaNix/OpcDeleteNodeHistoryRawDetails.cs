using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the details of a history update operation to delete node
    /// history raw values within a time range.
    /// </summary>
    public class OpcDeleteNodeHistoryRawDetails :
        OpcDeleteNodeHistoryDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryRawDetails"/>
        /// class, with the identifier of the node for which the raw values
        /// should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        public OpcDeleteNodeHistoryRawDetails(OpcNodeId nodeId) :
            base(nodeId)
        {
            // Sets raw mode after base construction; the shared details type defaults to no
            // specific mode.
            this.ConfigureMode();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryRawDetails"/>
        /// class, with the identifier of the node for which the raw values
        /// should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        /// <param name="startTime">The <see cref="DateTime"/> from which the
        /// history values should be deleted.</param>
        public OpcDeleteNodeHistoryRawDetails(OpcNodeId nodeId, DateTime? startTime) :
            base(nodeId, startTime)
        {
            this.ConfigureMode();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryRawDetails"/>
        /// class, with the identifier of the node for which the raw values
        /// should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        /// <param name="startTime">The <see cref="DateTime"/> from which the
        /// history values should be deleted.</param>
        /// <param name="endTime">The <see cref="DateTime"/> until which the
        /// history values should be deleted.</param>
        public OpcDeleteNodeHistoryRawDetails(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) :
            base(nodeId, startTime, endTime)
        {
            this.ConfigureMode();
        }

        // Internal API:

        internal OpcDeleteNodeHistoryRawDetails(DeleteRawModifiedDetails content) :
            base(content)
        {
            // Forces raw mode on wrapped stack content as well, overriding its flag.
            this.ConfigureMode();
        }

        // Private API:

        private void ConfigureMode()
        {
            ((IOpcContainer<DeleteRawModifiedDetails>)this).Content.IsDeleteModified = false;
        }
    }
}
