namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles an OPC UA engineering unit info property
    /// value read and provides a new value if requested.
    /// </summary>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="value">
    /// The property value assigned to the property.
    /// </param>
    /// <returns>
    /// The actual engineering unit info value assigned to the property.
    /// </returns>
    /// <exception cref="T:System.InvalidCastException">
    /// <para>
    /// The <paramref name="value"/> cannot be assigned and is no property value
    /// with an engineering info value.
    /// </para>
    /// </exception>
    public delegate OpcPropertyValue<OpcEngineeringUnitInfo> OpcReadEngineeringUnitInfoPropertyValueCallback(OpcReadPropertyValueContext<OpcEngineeringUnitInfoPropertyNode> context, OpcPropertyValue<OpcEngineeringUnitInfo> value);
}
