/*
 * Adapts OpcNodeId.Compare to the Comparer<OpcNodeId> base, so node ids can be sorted or compared
 * with one OpcNodeIdComparison fixed at construction.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    internal class OpcNodeIdComparer : Comparer<OpcNodeId>
    {
        private readonly OpcNodeIdComparison comparisonType;

        public OpcNodeIdComparer(OpcNodeIdComparison comparisonType = OpcNodeIdComparison.Default)
        {
            this.comparisonType = comparisonType;
        }

        public override int Compare(OpcNodeId x, OpcNodeId y)
        {
            return OpcNodeId.Compare(x, y, comparisonType);
        }
    }
}
