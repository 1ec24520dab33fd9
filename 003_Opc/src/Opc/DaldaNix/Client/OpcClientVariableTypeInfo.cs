/*
 * Exposes a client-side variable type node as an OpcVariableTypeInfo. ArrayDimensions, DataTypeId
 * and ValueRank are read from the node's cached attributes. Base type, abstractness, write access,
 * children, descriptions and display names are forwarded to an OpcClientNodeTypeInfo built from
 * the same node. Only the Value attribute skips the cache and is read from the server, through the
 * node's client, on every call.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    internal class OpcClientVariableTypeInfo : OpcVariableTypeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcVariableTypeNodeInfo node;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcClientNodeTypeInfo nodeType;

        #region Constructors and Destructor

        /// <summary>
        /// Builds a node type without an explicit base type; the other constructor chains here and
        /// then replaces it.
        /// </summary>
        public OpcClientVariableTypeInfo(OpcVariableTypeNodeInfo node, OpcClientNodeTypeSystem typeSystem) : base(typeSystem, node.NodeId, node.Name)
        {
            this.node = node;
            this.nodeType = new OpcClientNodeTypeInfo(node, typeSystem);
        }

        /// <summary>
        /// Runs the first constructor, then replaces its nodeType with one that carries the given
        /// base type. Both assignments are allowed because a readonly field may be set in any
        /// constructor, and the one made here is the one kept.
        /// </summary>
        public OpcClientVariableTypeInfo(OpcVariableTypeNodeInfo node, OpcNodeTypeInfo baseType, OpcClientNodeTypeSystem typeSystem) : this(node, typeSystem)
        {
            this.node = node;
            this.nodeType = new OpcClientNodeTypeInfo(node, baseType, typeSystem);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public override uint[] ArrayDimensions
        {
            get { return this.node.Attribute(OpcAttribute.ArrayDimensions)?.Value?.As<uint[]>(); }
        }

        public override OpcNodeTypeInfo BaseType
        {
            get { return this.nodeType.BaseType; }
        }

        public override OpcNodeId DataTypeId
        {
            // A missing attribute or value gives OpcNodeId.Null rather than null.
            get { return this.node.Attribute(OpcAttribute.DataType)?.Value?.As<OpcNodeId>() ?? OpcNodeId.Null; }
        }

        public override bool IsAbstract
        {
            get { return this.nodeType.IsAbstract; }
        }

        public override OpcAttributeWriteAccess UserWriteAccess
        {
            get { return this.nodeType.UserWriteAccess; }
        }

        public override int ValueRank
        {
            // A missing attribute or value falls back to OpcValueRank.Any; a present value is
            // converted by As with OpcValueRank.Scalar as its argument.
            get { return this.node.Attribute(OpcAttribute.ValueRank)?.Value?.As(OpcValueRank.Scalar) ?? OpcValueRank.Any; }
        }

        public override OpcAttributeWriteAccess WriteAccess
        {
            get { return this.nodeType.WriteAccess; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Every attribute except Value is answered by the base class; each Value lookup costs one
        /// server read.
        /// </summary>
        public override object AttributeValue(OpcAttribute attribute)
        {
            if (attribute != OpcAttribute.Value)
                return base.AttributeValue(attribute);

            // NOTE: The value has to be read directly from the server to be able to operate on the actual server value.
            return this.node.Context.Client.ReadNode(this.node.NodeId, OpcAttribute.Value).Value;
        }

        public override IEnumerable<IOpcNodeInfo> Children()
        {
            // Passes this wrapper in, so the node type builds children against it rather than
            // against the inner node type.
            return this.nodeType.Children(this);
        }

        public override IEnumerable<OpcText> Descriptions()
        {
            return this.nodeType.Descriptions();
        }

        public override IEnumerable<OpcText> DisplayNames()
        {
            return this.nodeType.DisplayNames();
        }

        #endregion Public Methods
    }
}
