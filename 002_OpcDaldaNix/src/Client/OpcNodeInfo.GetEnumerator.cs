/*
 * Re-exposes the node's children from Children() as an IOpcNodeInfo sequence, casting each one to
 * OpcNodeInfo as it is yielded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace Opc.DaldaNix.Client;
[DebuggerDisplay("{Category}, Name = {Name}")]
public partial class OpcNodeInfo : IOpcNodeInfo {
    public IEnumerable<IOpcNodeInfo> GetEnumerator() {
        foreach(OpcNodeInfo child in Children()) {
            yield return child;
        }
    }
}
