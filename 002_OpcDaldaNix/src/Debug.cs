using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The checks of the SDK's internal code: <see cref="Requires"/> rejects a null argument,
    /// <see cref="Expect"/> and <see cref="Assert(bool)"/> check a condition in debug builds.
    /// </summary>
    internal static class Debug
    {
        /// <summary>
        /// Throws an <see cref="ArgumentNullException"/> when the value is null.
        /// </summary>
        public static void Requires(object value, string name)
        {
            Guard.NotNull(value, name);
        }

        /// <summary>
        /// Checks the condition in debug builds.
        /// </summary>
        public static void Expect(bool condition, string message)
        {
            System.Diagnostics.Debug.Assert(condition, message);
        }

        /// <summary>
        /// Checks the condition in debug builds.
        /// </summary>
        public static void Assert(bool condition)
        {
            System.Diagnostics.Debug.Assert(condition);
        }

        /// <summary>
        /// Checks the condition in debug builds.
        /// </summary>
        public static void Assert(bool condition, string message)
        {
            System.Diagnostics.Debug.Assert(condition, message);
        }
    }
}
