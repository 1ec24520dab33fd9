namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles csharp types that could not be encoded
    /// because the encoding does not match encoding format the value type is expected.
    /// The event handler for this event must return an encodable csharp type that
    /// can be used to encode to the OPC UA data value type correctly.
    /// </summary>
    /// <param name="sender">
    /// The sender object that raised the event.
    /// </param>
    /// <param name="e">
    /// The event data passed to the event handler.
    /// </param>
    public delegate void OpcTypeEncodingFailedEventHandler(object sender, OpcTypeEncodingFailedEventArgs e);
}
