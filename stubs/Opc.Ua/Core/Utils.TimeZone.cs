// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;

namespace Opc.Ua
{
    public static partial class Utils
    {
        /// <summary>The offset of local time to UTC in minutes and whether daylight saving time is in it.</summary>
        public static TimeZoneDataType GetTimeZoneInfo()
        {
            DateTime now = DateTime.Now;
            return new TimeZoneDataType
            {
                Offset = (short)TimeZoneInfo.Local.GetUtcOffset(now).TotalMinutes,
                DaylightSavingInOffset = TimeZoneInfo.Local.IsDaylightSavingTime(now)
            };
        }
    }
}
