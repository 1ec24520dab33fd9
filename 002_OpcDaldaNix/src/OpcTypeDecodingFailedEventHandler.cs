namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles encoded values that could not be decoded
    /// because the encoding does not match decoding format the csharp type is expected.
    /// The event handler for this event must return an OPC UA data value type that
    /// can be decoded correctly.
    /// </summary>
    /// <param name="sender">
    /// The sender object that raised the event.
    /// </param>
    /// <param name="e">
    /// The event data passed to the event handler.
    /// </param>
    public delegate void OpcTypeDecodingFailedEventHandler(object sender, OpcTypeDecodingFailedEventArgs e);
}
