/*
 * Event handler signature taking the sender and event-received event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcEventReceivedEventHandler(
        object sender, OpcEventReceivedEventArgs e);
}
