#region Using Directives

using Opc.Ua;

using System;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents details describing the reading of an OPC UA node's modified history.
    /// </summary>
    /// <seealso cref="OpcReadNodeHistoryDetails" />
    public class OpcReadNodeHistoryModifiedDetails : OpcReadNodeHistoryDetails
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
        /// </summary>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        public OpcReadNodeHistoryModifiedDetails(int numberOfValues)
            : base(numberOfValues)
        {
            // Runs after the base constructor has validated the input and applied the defaults,
            // and switches the request to modified values.
            this.InitializeStatistics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        public OpcReadNodeHistoryModifiedDetails(DateTime? startTime, int numberOfValues)
            : base(startTime, numberOfValues)
        {
            this.InitializeStatistics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="endTime">The end time of reading the values.</param>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        public OpcReadNodeHistoryModifiedDetails(DateTime? startTime, DateTime? endTime, int numberOfValues)
            : base(startTime, endTime, numberOfValues)
        {
            this.InitializeStatistics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryModifiedDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="endTime">The end time of reading the values.</param>
        public OpcReadNodeHistoryModifiedDetails(DateTime? startTime, DateTime? endTime)
            : base(startTime, endTime)
        {
            this.InitializeStatistics();
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Takes the stack object unchanged; the flags it carries are left as they are.
        /// </summary>
        internal OpcReadNodeHistoryModifiedDetails(ReadRawModifiedDetails content)
            : base(content)
        { }

        #endregion

        #region Private Methods

        /// <summary>
        /// The base constructors leave IsReadModified false; only this method sets it to true.
        /// </summary>
        private void InitializeStatistics()
        {
            // Gets the same details object the base class fills in, so these flags change the
            // request that is sent.
            var content = ContainerUnwrapper.ContentOrDefault<ReadRawModifiedDetails>(this);

            // Modified values are read without bounds.
            content.IsReadModified = true;
            content.ReturnBounds = false;
        }

        #endregion
    }
}
