/*
 * Event handler signature for failed type encoding, taking the sender and event arguments.
 */
namespace Opc.DaldaNix
{
    public delegate void OpcTypeEncodingFailedEventHandler(object sender, OpcTypeEncodingFailedEventArgs e);
}
