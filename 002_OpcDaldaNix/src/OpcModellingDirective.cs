/*
 * Three int-backed directives, with Default at zero as the unset value.
 */
namespace Opc.DaldaNix
{
	public enum OpcModellingDirective
		: int
    {
		Default = 0,

		Create = 1,

		Omit = 2
	}
}
