/*
 * Hides the inherited Namespaces property from the debugger and editor browsing while still
 * returning the base value unchanged.
 */
using System.ComponentModel;
using System.Diagnostics;

using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    public partial class OpcDiscoveryServer
    {
        [DebuggerHidden]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override OpcReadOnlyNamespaceCollection Namespaces
        {
            get => base.Namespaces;
        }
    }
}
