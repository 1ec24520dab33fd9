/*
 * Event handler signature for failed path probing, taking the sender and event arguments.
 */
namespace Opc.DaldaNix
{
    public delegate void OpcPathProbingFailedEventHandler(object sender, OpcPathProbingFailedEventArgs e);
}
