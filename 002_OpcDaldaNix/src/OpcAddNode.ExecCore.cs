/*
 * Defines the empty root of the ExecCore chain, which derived add-node commands extend.
 */
namespace Opc.DaldaNix {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography.X509Certificates;
    using Opc.DaldaNix.Services;
    using Opc.Ua;
    using Opc.Ua.Server;

    [DebuggerDisplay("Add.Node: {Category} as {Name} (Id = {NodeId})")]
    public abstract partial class OpcAddNode : OpcNodeServiceCommand {

        /// <summary>
        /// Yields nothing. Overrides yield base items first and then their own, so each class's
        /// entries follow its ancestors'.
        /// </summary>
        protected virtual IEnumerable<(String Path, OpcAttribute Attribute, Object Value, Func<OpcNodeId, OpcAddNode> Factory)> ExecCore() {
            yield break;
        }

    }

}
