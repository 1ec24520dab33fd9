using System;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Manages the display texts of <see cref="OpcNodeManager"/>.
    /// </summary>
    internal static class OpcNodeManagerResourcesDictionary
    {
        /// <summary>
        /// At least one namespace presets a namespace index. The index of a namespace is determined by the server.
        /// </summary>
        internal static String NamespaceWithPresetIndex {
            get {
                return "At least one namespace presets a namespace index. The index of a namespace is determined by the server.";
            }
        }
    }
}
