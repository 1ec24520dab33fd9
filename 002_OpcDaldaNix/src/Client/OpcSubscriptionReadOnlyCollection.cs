using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Opc.DaldaNix.Client
{
    /// <summary>Represents a read-only collection of subscriptions.</summary>
    public class OpcSubscriptionReadOnlyCollection : ReadOnlyCollection<OpcSubscription>
    {
        /// <summary>Initializes a new instance of <see cref="OpcSubscriptionReadOnlyCollection"/>.</summary>
        public OpcSubscriptionReadOnlyCollection(IList<OpcSubscription> list)
            : base(list)
        { }
    }
}
