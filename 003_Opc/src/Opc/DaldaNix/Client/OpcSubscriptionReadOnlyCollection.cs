using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a read-only collection of <see cref="OpcSubscription"/> instances.
    /// </summary>
    public class OpcSubscriptionReadOnlyCollection : ReadOnlyCollection<OpcSubscription>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscriptionReadOnlyCollection"/>
        /// class that is a read-only wrapper around the specified list.
        /// </summary>
        /// <param name="list">The list of subscriptions to wrap.</param>
        public OpcSubscriptionReadOnlyCollection(IList<OpcSubscription> list)
            : base(list)
        {
        }
    }
}
