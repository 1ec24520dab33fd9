/*
 * Checks whether all bits of a flag are set in an enum value by widening both to Int64 and
 * masking.
 */
using System;

namespace Opc.DaldaNix
{
    internal static class EnumExtensions
    {
        public static Boolean HasFlag<T>(this T value, T flag)
            where T : struct
        {
            if (!(typeof(T).IsEnum))
                throw new ArgumentException();

            // For example, value 6 and flag 4 give 6 & 4 = 4, so the result is true; a flag of
            // zero always matches.
            Int64 x = Convert.ToInt64(value);
            Int64 y = Convert.ToInt64(flag);

            // the flag component is present
            return (x & y) == y;
        }
    }
}
