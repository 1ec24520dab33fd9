namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles an OPC UA node identifier property value
    /// read and provides a new value if requested.
    /// </summary>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="value">
    /// The property value assigned to the property.
    /// </param>
    /// <returns>
    /// The actual node identifier value assigned to the property.
    /// </returns>
    /// <exception cref="T:System.InvalidCastException">
    /// <para>
    /// The <paramref name="value"/> cannot be assigned and is no property value
    /// with a node identifier value.
    /// </para>
    /// </exception>
    public delegate OpcPropertyValue<OpcNodeId> OpcReadNodeIdPropertyValueCallback(OpcReadPropertyValueContext<OpcNodeIdPropertyNode> context, OpcPropertyValue<OpcNodeId> value);
}
