/*
 * Event handler signature for data changes, taking the sender and event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcDataChangeReceivedEventHandler(object sender, OpcDataChangeReceivedEventArgs e);
}
