/*
 * Callback taking a write context and enum-values property value, returning one.
 */
namespace Opc.DaldaNix
{
	public delegate OpcPropertyValue<OpcEnumValue[]> OpcWriteEnumValuesPropertyValueCallback(
		OpcWritePropertyValueContext<OpcEnumValuesPropertyNode> context, OpcPropertyValue<OpcEnumValue[]> value);
}
