using System;
using System.Globalization;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides default values used when a caller supplies none.
    /// </summary>
    internal static class OpcDefaults
    {
        /// <summary>
        /// Gets a default name derived from the current time.
        /// </summary>
        internal static OpcName DefaultNameFromNow =>
            new OpcName(DateTime.UtcNow.ToString("yyyyMMddHHmmssfffffff", CultureInfo.InvariantCulture));
    }
}
