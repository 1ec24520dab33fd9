/*
 * Callback taking a read context and enum-values property value, returning one.
 */
namespace Opc.DaldaNix
{
	public delegate OpcPropertyValue<OpcEnumValue[]> OpcReadEnumValuesPropertyValueCallback(
		OpcReadPropertyValueContext<OpcEnumValuesPropertyNode> context, OpcPropertyValue<OpcEnumValue[]> value);
}
