using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace Opc.DaldaNix.Client {
    /// <summary>
    ///   Represents an OPC UA node which provides access to its values.
    /// </summary>
    [DebuggerDisplay("{Category}, Name = {Name}")]
    public partial class OpcNodeInfo: IOpcNodeInfo {
        /// <summary>
        ///   Enumerates the child nodes of the node.
        /// </summary>
        /// <returns>
        ///   A collection of the child nodes.
        /// </returns>
        public IEnumerable<IOpcNodeInfo> EnumerateChildren() {
            // Wrapping Children in an iterator defers the child lookup until enumeration starts
            // and exposes the result only as IOpcNodeInfo.
            var children = Children();
            foreach (var child in children) {
                yield return child;
            }
        }
    }
}
