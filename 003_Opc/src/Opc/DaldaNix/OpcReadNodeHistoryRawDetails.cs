using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the parameter of request to read the history details of a node.
    /// </summary>
    public class OpcReadNodeHistoryRawDetails : OpcReadNodeHistoryDetails
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="numberOfValues">
        /// The number of values per node to return.
        /// </param>
        public OpcReadNodeHistoryRawDetails(Int32 numberOfValues) : base(numberOfValues)
        {
            // The base constructors already default to raw values. This call forces the flags
            // again for the raw request.
            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </param>
        /// <param name="numberOfValues">
        /// The number of values per node to return.
        /// </param>
        public OpcReadNodeHistoryRawDetails(DateTime? startTime, Int32 numberOfValues) : base(startTime, numberOfValues)
        {
            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// earliest time used to request the historical value.
        /// </param>
        /// <param name="endTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </param>
        /// <param name="numberOfValues">
        /// The number of values per node to return.
        /// </param>
        public OpcReadNodeHistoryRawDetails(DateTime? startTime, DateTime? endTime, Int32 numberOfValues) : base(startTime, endTime, numberOfValues)
        {
            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// earliest time used to request the historical value.
        /// </param>
        /// <param name="endTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </param>
        public OpcReadNodeHistoryRawDetails(DateTime? startTime, DateTime? endTime) : base(startTime, endTime)
        {
            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="content">
        /// A <see cref="ReadRawModifiedDetails"/> containing the details parameter.
        /// </param>
        internal OpcReadNodeHistoryRawDetails(ReadRawModifiedDetails content) : base(content)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the properties of the native <see cref="ReadRawModifiedDetails"/> to request
        /// the raw values without bounds.
        /// </summary>
        private void UpdateValues()
        {
            // This is the same object the base class holds. The internal constructor skips this
            // call and keeps the wrapped flags as given.
            var content = ((IOpcContainer<ReadRawModifiedDetails>)this).Content;

            content.IsReadModified = false;
            content.ReturnBounds = false;
        }

        #endregion
    }
}
