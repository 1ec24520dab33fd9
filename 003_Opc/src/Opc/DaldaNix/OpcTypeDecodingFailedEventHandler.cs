/*
 * Event handler signature for failed type decoding, taking the sender and event arguments.
 */
namespace Opc.DaldaNix
{
    public delegate void OpcTypeDecodingFailedEventHandler(object sender, OpcTypeDecodingFailedEventArgs e);
}
