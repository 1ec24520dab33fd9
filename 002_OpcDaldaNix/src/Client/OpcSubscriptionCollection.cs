using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a collection of subscriptions.
    /// </summary>
    public class OpcSubscriptionCollection : Collection<OpcSubscription>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OpcSubscriptionCollection"/>.
        /// </summary>
        public OpcSubscriptionCollection()
        { }
    }
}
