/*
 * Tests whether a URI's scheme is urn, compared ordinally without regard to case.
 */
using System;

namespace Opc.DaldaNix
{
	static internal class UriExtension
	{
		static public Boolean IsUrn(
			this Uri value)
		{
			OpcArgument.NotNull(value, nameof(value));
			return String.Equals(value.Scheme, "urn", StringComparison.OrdinalIgnoreCase);
		}
	}
}
