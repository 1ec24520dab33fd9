/*
 * Lists a method node's declared input or output arguments by reading the Argument array stored in
 * its InputArguments or OutputArguments property and wrapping each entry as an OpcArgumentInfo.
 * Each getter caches its first enumeration in a list and returns a fresh array copy on every call.
 * EnumerateArguments locates the property node, checks that its DataType is Argument, then builds
 * a variable node for each argument entry, with a Null NodeId and an indexed browse path.
 */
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
                // Building the list runs the whole lazy enumeration, so all browse calls happen on
                // first access; later calls reuse the cache even if the server's declaration
                // changes.
                this.inputArguments = new List<OpcArgumentInfo>(EnumerateArguments(BrowseNames.InputArguments));
            }

            // ToArray hands callers a copy, so editing the returned array leaves the cache
            // untouched.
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

        private IEnumerable<OpcArgumentInfo> EnumerateArguments(String browseName)
        {
            OpcNodeInfo responseMethodNodeInfo = this;

            // Example: BrowsePath "Objects.Machine" and BrowseName "Start" give
            // "Objects.Machine.Start"; a null or whitespace path gives just "Start".
            var prefixPathName = !String.IsNullOrWhiteSpace(BrowsePath)
                ? BrowsePath + "." + BrowseName
                : BrowseName;

            if (!Category.HasFlag(OpcNodeCategory.Method))
            {
                // When this node's category lacks the Method flag, the node is browsed again by
                // NodeId and the argument browse name, and that result is searched instead.
                responseMethodNodeInfo = Context.Client.BrowseNode(NodeId, browseName);
            }

            var childNode = responseMethodNodeInfo.Child(browseName);

            if (childNode == null)
            {
                // Falls back to a property lookup when no direct child carries that name.
                childNode = responseMethodNodeInfo.FindPropertyNode(browseName);
            }

            var dataTypeId = childNode?.GetPropertyValue<OpcNodeId>(OpcAttribute.DataType);

            // A missing node, a missing DataType or any type other than Argument yields an empty
            // sequence.
            if (dataTypeId == null || (dataTypeId != DataTypeIds.Argument))
            {
                yield break;
            }

            // A property whose browse name matches the method's own name, ignoring case, yields
            // nothing.
            if (String.Equals(BrowseName, childNode.BrowseName, StringComparison.OrdinalIgnoreCase))
            {
                yield break;
            }

            var argumentValues = childNode.GetPropertyValue<Argument[]>(OpcAttribute.Value);

            if (argumentValues == null || argumentValues.Length == 0)
            {
                yield break;
            }

            for (var i = 0; i < argumentValues.Length; i++)
            {
                // Example: prefix "Machine.Start", InputArguments and index 1 give
                // "Machine.Start.InputArguments[1]".
                var argumentPathName = prefixPathName + "." + browseName + "[" + i + "]";

                var argumentReference = new OpcReferenceDescription
                {
                    BrowseName = new OpcName(argumentValues[i].Name, childNode.Context.Client.NamespaceTable),
                    BrowsePath = argumentPathName,
                    DisplayName = new OpcName(browseName, childNode.Context.Client.NamespaceTable),
                    NodeId = OpcNodeId.Null,
                    ReferenceTypeId = ReferenceTypeIds.HasProperty,
                    TypeDefinition = childNode.TypeDefinitionId,
                    NodeClass = OpcNodeCategory.Variable,
                    IsForward = true,
                };

                var argumentNode = new OpcVariableNodeInfo(childNode, argumentReference);

                var dataType = argumentValues[i].DataType;

                // A Null data type falls back to BaseDataType, so the browse below always has a
                // node to look up.
                if (dataType == Opc.Ua.NodeId.Null)
                {
                    dataType = DataTypeIds.BaseDataType;
                }

                var dataTypeNode = childNode.Context.Client.BrowseNode(dataType);

                // Each argument carries its single value rank as a one-element array.
                var valueRanks = new Int32[]
                {
                    argumentValues[i].ValueRank,
                };

                yield return new OpcArgumentInfo(argumentNode.Context, argumentNode.Reference, dataTypeNode, valueRanks);
            }
        }
    }
}
