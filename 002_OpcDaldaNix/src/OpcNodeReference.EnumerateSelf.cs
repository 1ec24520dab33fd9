/*
 * Supplies fixed reference sequences: one containing only this reference, and two that are always
 * empty but still reject a null context once enumeration starts.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
	public partial class OpcNodeReference : IOpcNodeReferenceAware
	{
		private IEnumerable<OpcNodeReference> EnumerateSelf()
		{
			yield return this;
			yield break;
		}

		private IEnumerable<OpcNodeReference> EnumerateNoReferences(OpcContext context)
		{
			ArgumentGuard.NotNull(context, StringResolver.Resolve(471134142), false);
			yield break;
		}

		private IEnumerable<OpcNodeReference> EnumerateNoOtherReferences(OpcContext context)
		{
			ArgumentGuard.NotNull(context, StringResolver.Resolve(471133735), false);
			yield break;
		}
	}
}
