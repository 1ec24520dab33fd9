/*
 * Presents a browsed object type node as object type info. Base type, abstractness, write access,
 * children, descriptions and display names all come from a client node type helper built from the
 * same node.
 */
using Opc.Ua;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    internal class OpcClientObjectTypeInfo : OpcObjectTypeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcClientNodeTypeInfo nodeType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcObjectTypeNodeInfo node;

        public OpcClientObjectTypeInfo(OpcObjectTypeNodeInfo node, OpcClientNodeTypeSystem typeSystem)
            : base(typeSystem, node.NodeId, node.Name)
        {
            this.node = node;
            this.nodeType = new OpcClientNodeTypeInfo(node, typeSystem);
        }

        /// <summary>
        /// Chains to the base-less constructor, then replaces that helper with one that carries the
        /// given base type, so BaseType reports the parent.
        /// </summary>
        public OpcClientObjectTypeInfo(OpcObjectTypeNodeInfo node, OpcNodeTypeInfo baseType, OpcClientNodeTypeSystem typeSystem)
            : this(node, typeSystem)
        {
            this.node = node;
            this.nodeType = new OpcClientNodeTypeInfo(node, baseType, typeSystem);
        }

        public override OpcNodeTypeInfo BaseType => nodeType.BaseType;

        public override bool IsAbstract => nodeType.IsAbstract;

        public override OpcAttributeWriteAccess UserWriteAccess => nodeType.UserWriteAccess;

        public override OpcAttributeWriteAccess WriteAccess => nodeType.WriteAccess;

        public override IEnumerable<IOpcNodeInfo> Children()
        {
            // Passes this instance to the helper together with the request.
            return nodeType.Children(this);
        }

        public override IEnumerable<OpcText> Descriptions()
        {
            return nodeType.Descriptions();
        }

        public override IEnumerable<OpcText> DisplayNames()
        {
            return nodeType.DisplayNames();
        }
    }
}
