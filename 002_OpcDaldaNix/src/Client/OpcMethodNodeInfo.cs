using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Specifies a method node from the address space of an OPC server.
    /// </summary>
    public partial class OpcMethodNodeInfo : OpcNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<OpcArgumentInfo> inputArguments;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<OpcArgumentInfo> outputArguments;

        internal OpcMethodNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
            : base(context, reference)
        {
        }

        internal OpcMethodNodeInfo(OpcNodeInfo source, OpcReferenceDescription reference)
            : base(source, reference)
        {
        }

        /// <summary>
        /// Gets the declared arguments which must be supplied when the method is invoked.
        /// </summary>
        public OpcArgumentInfo[] GetInputArguments()
        {
            if (this.inputArguments == null)
            {
                // Arguments are enumerated once and cached; each call returns a fresh array copy
                // so callers cannot alter the cache.
                this.inputArguments = new List<OpcArgumentInfo>(EnumerateArguments(BrowseNames.InputArguments));
            }

            return this.inputArguments.ToArray();
        }

        /// <summary>
        /// Gets the declared arguments by the server when the method finishes execution.
        /// </summary>
        public OpcArgumentInfo[] GetOutputArguments()
        {
            if (this.outputArguments == null)
            {
                this.outputArguments = new List<OpcArgumentInfo>(EnumerateArguments(BrowseNames.OutputArguments));
            }

            return this.outputArguments.ToArray();
        }

        /// <summary>
        /// Reads the value of each property child whose name matches and yields one info per
        /// argument; children whose value is not an argument array yield nothing.
        /// </summary>
        private IEnumerable<OpcArgumentInfo> EnumerateArguments(String browseName)
        {
            var context = this.Context;

            foreach (var child in this.Children(OpcReferenceType.HasProperty))
            {
                if (child.Name.Value != browseName)
                    continue;

                // One server read per matching property, performed lazily during enumeration.
                var value = context.Client.ReadNode(child.NodeId, OpcAttribute.Value).Value;

                if (value is OpcArgument[] arguments)
                {
                    for (var i = 0; i < arguments.Length; i++)
                        yield return new OpcArgumentInfo(context, ContainerUnwrapper.ContentOrDefault<Argument>(arguments[i]));
                }
            }
        }
    }
}
