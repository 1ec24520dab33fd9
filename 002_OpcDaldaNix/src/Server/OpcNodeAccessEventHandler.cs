/*
 * Event handler signature taking the sender and node-access event arguments.
 */
namespace Opc.DaldaNix.Server
{
    public delegate void OpcNodeAccessEventHandler(
        object sender, OpcNodeAccessEventArgs e);
}
