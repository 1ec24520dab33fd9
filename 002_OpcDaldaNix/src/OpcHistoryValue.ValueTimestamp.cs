using System;

namespace Opc.DaldaNix
{
    public partial class OpcHistoryValue
    {
        #region Public Properties

        /// <summary>
        /// Gets the timestamp of the value itself: the server timestamp, else the source timestamp.
        /// A modified value's <see cref="Timestamp"/> reports the time of the modification instead.
        /// </summary>
        public DateTime ValueTimestamp
        {
            get { return ServerTimestamp ?? SourceTimestamp ?? DateTime.MinValue; }
        }

        #endregion
    }
}
