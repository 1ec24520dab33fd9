using System.Collections.Generic;

namespace Opc.DaldaNix
{
    internal partial class LicenseValidators
    {
        /// <summary>
        /// The licence feature of the OPC Classic wrapper server: it needs a licence property that
        /// only a licence key could grant, so without a key the wrapper server is denied.
        /// </summary>
        public static ValueMatchFilter SupportsClassic { get; } =
            new ValueMatchFilter(new KeyValuePair<string, object>(nameof(SupportsClassic), true));
    }
}
