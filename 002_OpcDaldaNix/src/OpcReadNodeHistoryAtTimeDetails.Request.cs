using Opc.Ua;

namespace Opc.DaldaNix
{
    public partial class OpcReadNodeHistoryAtTimeDetails
    {
        #region Internal Properties

        /// <summary>
        /// Gets the requested times of the stack's details, in the order requested.
        /// </summary>
        internal DateTimeCollection ReqTimes
        {
            get { return m_content.ReqTimes; }
        }

        /// <summary>
        /// Gets whether the bounding values are simple (the stack's details' UseSimpleBounds).
        /// </summary>
        internal bool UseSimpleBounds
        {
            get { return m_content.UseSimpleBounds; }
        }

        #endregion
    }
}
