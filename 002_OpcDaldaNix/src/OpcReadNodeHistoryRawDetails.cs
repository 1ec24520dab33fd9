#region Using Directives

using Opc.Ua;

using System;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents details describing the reading of an OPC UA node's raw history.
    /// </summary>
    /// <seealso cref="OpcReadNodeHistoryDetails" />
    public class OpcReadNodeHistoryRawDetails : OpcReadNodeHistoryDetails
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        public OpcReadNodeHistoryRawDetails(int numberOfValues)
            : base(numberOfValues)
        {
            // Raw reads rely on IsReadModified staying false; this call sets it explicitly after
            // the base constructor has run.
            this.InitializeStatistics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        public OpcReadNodeHistoryRawDetails(DateTime? startTime, int numberOfValues)
            : base(startTime, numberOfValues)
        {
            this.InitializeStatistics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="endTime">The end time of reading the values.</param>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        public OpcReadNodeHistoryRawDetails(DateTime? startTime, DateTime? endTime, int numberOfValues)
            : base(startTime, endTime, numberOfValues)
        {
            this.InitializeStatistics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryRawDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="endTime">The end time of reading the values.</param>
        public OpcReadNodeHistoryRawDetails(DateTime? startTime, DateTime? endTime)
            : base(startTime, endTime)
        {
            this.InitializeStatistics();
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Takes the stack object unchanged; the flags it carries are left as they are.
        /// </summary>
        internal OpcReadNodeHistoryRawDetails(ReadRawModifiedDetails content)
            : base(content)
        { }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the flags for raw values on the same details object the base class holds.
        /// </summary>
        private void InitializeStatistics()
        {
            // Changes made here go straight into the request, because this is the content object
            // itself.
            var content = ContainerUnwrapper.ContentOrDefault<ReadRawModifiedDetails>(this);

            // Raw values are read without bounds.
            content.IsReadModified = false;
            content.ReturnBounds = false;
        }

        #endregion
    }
}
