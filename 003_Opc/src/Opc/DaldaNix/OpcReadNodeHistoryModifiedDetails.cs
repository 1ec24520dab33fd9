using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the parameter of request to read the modifications of a node.
    /// </summary>
    public class OpcReadNodeHistoryModifiedDetails : OpcReadNodeHistoryDetails
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
        /// </summary>
        /// <param name="numberOfValues">
        /// The number of values per node to return.
        /// </param>
        public OpcReadNodeHistoryModifiedDetails(Int32 numberOfValues) : base(numberOfValues)
        {
            // The base constructors leave IsReadModified false. This call switches it on after
            // they have run.
            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </param>
        /// <param name="numberOfValues">
        /// The number of values per node to return.
        /// </param>
        public OpcReadNodeHistoryModifiedDetails(DateTime? startTime, Int32 numberOfValues) : base(startTime, numberOfValues)
        {
            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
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
        public OpcReadNodeHistoryModifiedDetails(DateTime? startTime, DateTime? endTime, Int32 numberOfValues) : base(startTime, endTime, numberOfValues)
        {
            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// earliest time used to request the historical value.
        /// </param>
        /// <param name="endTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </param>
        public OpcReadNodeHistoryModifiedDetails(DateTime? startTime, DateTime? endTime) : base(startTime, endTime)
        {
            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
        /// </summary>
        /// <param name="content">
        /// A <see cref="ReadRawModifiedDetails"/> containing the details parameter.
        /// </param>
        internal OpcReadNodeHistoryModifiedDetails(ReadRawModifiedDetails content) : base(content)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the properties of the native <see cref="ReadRawModifiedDetails"/> to request
        /// the modified values without bounds.
        /// </summary>
        private void UpdateValues()
        {
            // This is the same object the base class holds, so changes made here reach the
            // request.
            var content = ((IOpcContainer<ReadRawModifiedDetails>)this).Content;

            content.IsReadModified = true;
            content.ReturnBounds = false;
        }

        #endregion
    }
}
