/*
 * Declares a callback interface whose New method receives a subscription.
 */
namespace Opc.Ua.Client
{
    internal interface ISubscriptionMonitor
    {
        void New(Subscription subscription);
    }
}
