/*
 * Event handler signature taking the sender and data-change event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcDataChangeReceivedEventHandler(
        object sender, OpcDataChangeReceivedEventArgs e);
}
