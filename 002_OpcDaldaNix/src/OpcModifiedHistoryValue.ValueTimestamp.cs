using System;

namespace Opc.DaldaNix
{
    public partial class OpcModifiedHistoryValue
    {
        /// <summary>
        /// Gets the timestamp of the value itself; <see cref="Timestamp"/> reports the time of the
        /// modification instead.
        /// </summary>
        public DateTime ValueTimestamp
        {
            get { return base.Timestamp; }
        }
    }
}
