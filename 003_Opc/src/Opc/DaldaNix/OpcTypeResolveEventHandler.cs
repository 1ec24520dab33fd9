/*
 * Event handler signature for type resolution, taking the sender and event arguments.
 */
namespace Opc.DaldaNix
{
    public delegate void OpcTypeResolveEventHandler(object sender, OpcTypeResolveEventArgs e);
}
