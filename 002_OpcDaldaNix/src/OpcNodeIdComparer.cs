using Opc.DaldaNix;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A comparer implementation that compares two node iDs of type
    /// <see cref="OpcNodeId"/>.
    /// </summary>
    /// <seealso cref="Comparer{OpcNodeId}"/>
    internal class OpcNodeIdComparer : Comparer<OpcNodeId>
    {
        /// <summary>
        /// The comparison to be used when checking equality.
        /// </summary>
        private readonly OpcNodeIdComparison comparisonType;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdComparer"/> class.
        /// </summary>
        public OpcNodeIdComparer(OpcNodeIdComparison comparisonType = OpcNodeIdComparison.Default)
        {
            // The comparison type is fixed at construction, so one instance always orders node ids
            // the same way, which sorted collections built with it depend on.
            this.comparisonType = comparisonType;
        }

        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less
        /// than, equal to, or greater than the other.
        /// </summary>
        /// <param name="x">First object to compare.</param>
        /// <param name="y">Second object to compare.</param>
        /// <returns>
        /// A signed number indicating the relative values of <paramref name="x"/>
        /// and <paramref name="y"/>.
        /// </returns>
        public override int Compare(OpcNodeId x, OpcNodeId y)
        {
            // Ordering comes entirely from OpcNodeId.Compare, so it stays consistent with that
            // method for the chosen comparison type.
            return OpcNodeId.Compare(x, y, this.comparisonType);
        }
    }
}
