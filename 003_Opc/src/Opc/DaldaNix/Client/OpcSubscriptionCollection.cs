using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a dynamic data collection of <see cref="OpcSubscription"/> instances that
    /// provides notifications when items get added, removed, or when the whole list is refreshed.
    /// </summary>
    /// <remarks>
    /// The indices that are passed to the methods of this collection must be within the bounds
    /// of this collection. Indices are zero-based and the bounds of this collection are 0
    /// to <see cref="OpcSubscriptionCollection.Count"/> minus one. 
    /// </remarks>
    public class OpcSubscriptionCollection : Collection<OpcSubscription>
    {
    }
}
