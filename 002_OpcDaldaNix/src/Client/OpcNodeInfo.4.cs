using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client {

    /// <summary>
    /// Represents information that belongs to an OPC node.
    /// </summary>
    [DebuggerDisplay("{Category}, Name = {Name}")]
    public partial class OpcNodeInfo : IOpcNodeInfo {

        /// <summary>
        /// Returns all child nodes of this node.
        /// </summary>
        /// <returns>
        /// An enumerable collection of the child nodes of this node.
        /// </returns>
        IEnumerable<IOpcNodeInfo> IOpcNodeInfo.Children() {
            // Forwards the explicit interface member to the public Children method, typing each
            // child as IOpcNodeInfo.
            foreach (var currentChild in this.Children()) {
                yield return currentChild;
            }
        }
    }
}
