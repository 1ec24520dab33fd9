using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    public abstract partial class OpcNodeManager : IDisposable, IOpcNamespaceResolver
    {
        /// <summary>
        /// Yields an empty sequence on every call, whatever nodes the manager holds.
        /// </summary>
        public IEnumerable<IOpcNode> GetNodes()
        {
            yield break;
        }
    }
}
