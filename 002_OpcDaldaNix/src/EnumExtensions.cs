namespace Opc.DaldaNix
{
    using System;

    /// <summary>
    ///   Defines extension method for <see cref="Enum"/>.
    /// </summary>
    internal static class EnumExtensions
    {
        #region Methods

        /// <summary>
        ///   Indicates whether the specified value includes the specified flag.
        /// </summary>
        /// <typeparam name="T">
        ///   The <see cref="Enum"/> type.
        /// </typeparam>
        /// <param name="value">
        ///   The value to check.
        /// </param>
        /// <param name="flag">
        ///   The flag to check the specified value for.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the <paramref name="value"/> does include
        ///   the <paramref name="flag"/>; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentException">
        ///   <typeparamref name="T"/> is not an <see cref="Enum"/> type.
        /// </exception>
        public static Boolean HasFlag<T>(this T value, T flag) where T : struct
        {
            // The struct constraint admits any value type, so the enum check has to happen at run
            // time.
            if (!typeof(T).IsEnum)
                throw new ArgumentException();

            // Widening to Int64 serves every underlying type, but a UInt64-based value above
            // Int64.MaxValue makes Convert.ToInt64 throw OverflowException.
            var valueNumber = Convert.ToInt64(value);
            var flagNumber = Convert.ToInt64(flag);

            // All bits of the flag must be set: value 0b0110 with flag 0b0010 gives true, and with
            // flag 0b0011 gives false. A zero flag always gives true.
            return (valueNumber & flagNumber) == flagNumber;
        }

        #endregion
    }
}
