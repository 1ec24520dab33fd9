/*
 * Event handler signature for received notifications, taking the sender and event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcNotificationReceivedEventHandler(object sender, OpcNotificationReceivedEventArgs e);
}
