using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("References")]
    public partial class OpcNodeReferenceSet: IOpcNodeReferenceAware
    {
        /// <summary>
        ///     Validates <paramref name="references" /> and yields no reference.
        /// </summary>
        /// <param name="references">
        ///     The references to validate.
        /// </param>
        /// <returns>
        ///     An empty sequence.
        /// </returns>
        internal IEnumerable<OpcNodeReference> GetEmptyReferences(IEnumerable<OpcNodeReference> references)
        {
            // Because this is an iterator, the guard runs on first MoveNext and the sequence is
            // always empty.
            ArgumentGuard.ThrowIfArgumentNull(references, nameof(references), false);
            yield break;
        }

        /// <summary>
        ///     Validates <paramref name="references" /> and yields no reference.
        /// </summary>
        /// <param name="references">
        ///     The references to validate.
        /// </param>
        /// <returns>
        ///     An empty sequence.
        /// </returns>
        internal IEnumerable<OpcNodeReference> GetReferences(IEnumerable<OpcNodeReference> references)
        {
            // The result is always empty, and null is reported only once enumeration starts.
            ArgumentGuard.ThrowIfArgumentNull(references, nameof(references), false);
            yield break;
        }
    }
}
