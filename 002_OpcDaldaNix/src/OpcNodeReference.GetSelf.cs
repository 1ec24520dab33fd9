using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public partial class OpcNodeReference: IOpcNodeReferenceAware
    {
        /// <summary>
        ///     Gets this reference as a sequence.
        /// </summary>
        /// <returns>
        ///     A sequence holding only this reference.
        /// </returns>
        internal IEnumerable<OpcNodeReference> GetSelf()
        {
            // The result always holds exactly one element, this instance.
            yield return this;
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
        internal IEnumerable<OpcNodeReference> GetTargetReferences(IEnumerable<OpcNodeReference> references)
        {
            // The null check is deferred until enumeration, so a null argument throws only when
            // the result is iterated.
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
        internal IEnumerable<OpcNodeReference> GetNullReferences(IEnumerable<OpcNodeReference> references)
        {
            // Nothing is yielded; passing null throws only when the result is enumerated.
            ArgumentGuard.ThrowIfArgumentNull(references, nameof(references), false);
            yield break;
        }
    }
}
