/*
 * Event handler signature taking the sender and notification event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcNotificationReceivedEventHandler(
        object sender, OpcNotificationReceivedEventArgs e);
}
