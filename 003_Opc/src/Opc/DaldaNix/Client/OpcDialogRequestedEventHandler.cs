/*
 * Event handler signature for dialog requests, taking the sender and event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcDialogRequestedEventHandler(object sender, OpcDialogRequestedEventArgs e);
}
