/*
 * Event handler signature taking the sender and dialog-request event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcDialogRequestedEventHandler(
        object sender, OpcDialogRequestedEventArgs e);
}
