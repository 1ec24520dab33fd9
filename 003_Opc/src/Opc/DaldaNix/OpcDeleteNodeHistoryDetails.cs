using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the details of a history update operation to delete node
    /// history values within a time range.
    /// </summary>
    public abstract class OpcDeleteNodeHistoryDetails :
        OpcUpdateNodeHistoryDetails,
        IOpcContainer<DeleteRawModifiedDetails>
    {
        /// <summary>
        /// Holds the stack details object that this wrapper shares; the setters write through to
        /// it.
        /// </summary>
        private DeleteRawModifiedDetails _details;

        // Constructor:

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryDetails"/>
        /// class, with the identifier of the node for which history values
        /// should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        protected OpcDeleteNodeHistoryDetails(OpcNodeId nodeId) :
            this(new DeleteRawModifiedDetails { StartTime = DateTime.MinValue, EndTime = DateTime.MaxValue })
        {
            // The new stack object starts open-ended; the content constructor keeps its times.
            Guard.ThrowIfNullDeep(nodeId, "nodeId", false);

            // Setup detail properties.
            this.NodeId = nodeId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryDetails"/>
        /// class, with the identifier of the node for which history values
        /// should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        /// <param name="startTime">The <see cref="DateTime"/> from which the
        /// history values should be deleted.</param>
        protected OpcDeleteNodeHistoryDetails(OpcNodeId nodeId, DateTime? startTime) :
            this(nodeId)
        {
            // A null start means unbounded, stored as the MinValue sentinel.
            _details.StartTime = startTime ?? DateTime.MinValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryDetails"/>
        /// class, with the identifier of the node for which history values
        /// should be deleted.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node for
        /// which history values should be deleted.</param>
        /// <param name="startTime">The <see cref="DateTime"/> from which the
        /// history values should be deleted.</param>
        /// <param name="endTime">The <see cref="DateTime"/> until which the
        /// history values should be deleted.</param>
        protected OpcDeleteNodeHistoryDetails(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) :
            this(nodeId, startTime)
        {
            // A null end means unbounded, stored as the MaxValue sentinel.
            _details.EndTime = endTime ?? DateTime.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistoryDetails"/>
        /// class, specifically targeting the contained object to the
        /// <see cref="DeleteRawModifiedDetails"/> type.
        /// </summary>
        /// <param name="content">The native object referenced and contained
        /// by the current instance and where the instance should target
        /// internally.</param>
        [CLSCompliant(false)]
        protected internal OpcDeleteNodeHistoryDetails(DeleteRawModifiedDetails content) :
            base(content)
        {
            // The passed-in content keeps its times, so wrapped stack objects keep their range.
            _details               = content;
        }

        // IOpcContainer<DeleteRawModifiedDetails> Members:

        DeleteRawModifiedDetails IOpcContainer<DeleteRawModifiedDetails>.Content
        {
            get { return _details; }
        }

        // Public API:

        /// <summary>
        /// Gets or sets the <see cref="DateTime"/> until which the history
        /// values should be deleted.
        /// </summary>
        public DateTime? EndTime
        {
            get
            {
                DateTime endTime = _details.EndTime;
                // The MaxValue sentinel is reported as null, so an explicit MaxValue cannot be
                // told apart from unbounded.
                if (endTime == DateTime.MaxValue)
                {
                    return null;
                }

                return endTime;
            }
            set { _details.EndTime = value ?? DateTime.MaxValue; }
        }

        /// <summary>
        /// Gets or sets the <see cref="DateTime"/> from which the history
        /// values should be deleted.
        /// </summary>
        public DateTime? StartTime
        {
            get
            {
                DateTime startTime = _details.StartTime;
                // Likewise, the MinValue sentinel is reported as null.
                if (startTime == DateTime.MinValue)
                {
                    return null;
                }

                return startTime;
            }
            set { _details.StartTime = value ?? DateTime.MinValue; }
        }
    }
}
