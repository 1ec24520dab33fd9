/*
 * The explicit IOpcNodeInfo.Children() lazily re-yields each node from the class's own Children()
 * as the interface type.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    [DebuggerDisplay("{Category}, Name = {Name}")]
    public partial class OpcNodeInfo : IOpcNodeInfo
    {
        IEnumerable<IOpcNodeInfo> IOpcNodeInfo.Children() { foreach (var node in Children()) { yield return node; } }
    }
}
