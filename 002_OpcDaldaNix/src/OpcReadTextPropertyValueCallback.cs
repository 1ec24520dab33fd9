namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles an OPC UA text property value read and
    /// provides a new value if requested.
    /// </summary>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="value">
    /// The property value assigned to the property.
    /// </param>
    /// <returns>
    /// The actual text value assigned to the property.
    /// </returns>
    /// <exception cref="T:System.InvalidCastException">
    /// <para>
    /// The <paramref name="value"/> cannot be assigned and is no property value
    /// with a text value.
    /// </para>
    /// </exception>
    public delegate OpcPropertyValue<OpcText> OpcReadTextPropertyValueCallback(OpcReadPropertyValueContext<OpcTextPropertyNode> context, OpcPropertyValue<OpcText> value);
}
