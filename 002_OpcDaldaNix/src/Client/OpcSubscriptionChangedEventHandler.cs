/*
 * Event handler signature taking the sender and subscription-changed event arguments.
 */
namespace Opc.DaldaNix.Client
{
    public delegate void OpcSubscriptionChangedEventHandler(
        object sender, OpcSubscriptionChangedEventArgs e);
}
