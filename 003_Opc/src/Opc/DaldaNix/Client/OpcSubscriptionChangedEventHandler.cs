/*
 * Event handler signature for subscription changes, taking the sender and event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcSubscriptionChangedEventHandler(object sender, OpcSubscriptionChangedEventArgs e);
}
