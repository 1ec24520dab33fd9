/*
 * Event handler signature for received events, taking the sender and event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcEventReceivedEventHandler(object sender, OpcEventReceivedEventArgs e);
}
