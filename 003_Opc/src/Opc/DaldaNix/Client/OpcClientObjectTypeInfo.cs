/*
 * Represents a browsed OPC UA object type for the client type system. Most members delegate to an
 * OpcClientNodeTypeInfo helper that is built from the same node, with or without a base type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Client {
    internal class OpcClientObjectTypeInfo : OpcObjectTypeInfo {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcObjectTypeNodeInfo node;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcClientNodeTypeInfo nodeType;

        public OpcClientObjectTypeInfo(OpcObjectTypeNodeInfo node, OpcClientNodeTypeSystem typeSystem)
            : base(typeSystem, node.NodeId, node.Name) {
            this.node = node;
            this.nodeType = new OpcClientNodeTypeInfo(node, typeSystem);
        }

        /// <summary>
        /// This chains to the first constructor, which builds a helper without a base type. That
        /// helper is then replaced by one that carries baseType; assigning readonly fields again is
        /// allowed inside a constructor.
        /// </summary>
        public OpcClientObjectTypeInfo(OpcObjectTypeNodeInfo node, OpcNodeTypeInfo baseType, OpcClientNodeTypeSystem typeSystem)
            : this(node, typeSystem) {
            this.node = node;
            this.nodeType = new OpcClientNodeTypeInfo(node, baseType, typeSystem);
        }

        public override OpcNodeTypeInfo BaseType {
            get {
                return this.nodeType.BaseType;
            }
        }

        public override Boolean IsAbstract {
            get {
                return this.nodeType.IsAbstract;
            }
        }

        public override OpcAttributeWriteAccess UserWriteAccess {
            get {
                return this.nodeType.UserWriteAccess;
            }
        }

        public override OpcAttributeWriteAccess WriteAccess {
            get {
                return this.nodeType.WriteAccess;
            }
        }

        /// <summary>
        /// Passes this object to the helper, so the children it returns are resolved against this
        /// type info rather than against the raw node.
        /// </summary>
        public override IEnumerable<IOpcNodeInfo> Children() {
            return this.nodeType.Children(this);
        }

        public override IEnumerable<OpcText> Descriptions() {
            return this.nodeType.Descriptions();
        }

        public override IEnumerable<OpcText> DisplayNames() {
            return this.nodeType.DisplayNames();
        }

    }
}
