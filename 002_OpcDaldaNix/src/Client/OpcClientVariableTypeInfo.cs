using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Defines the information about a variable type in a node hierarchy.
    /// </summary>
    internal class OpcClientVariableTypeInfo
        : OpcVariableTypeInfo
    {
        /// <summary>
        /// node supplies the attributes read directly below; nodeType supplies base type, abstract
        /// flag, write access, children, display names and descriptions.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcVariableTypeNodeInfo node;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcClientNodeTypeInfo nodeType;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientVariableTypeInfo"/> class.
        /// </summary>
        /// <param name="node">The node being described by the resulting information.</param>
        /// <param name="typeSystem">The type system containing the node description used to fill the resulting information.</param>
        public OpcClientVariableTypeInfo(OpcVariableTypeNodeInfo node, OpcClientNodeTypeSystem typeSystem)
            : base(typeSystem, node.NodeId, node.Name)
        {
            this.node = node;
            // Every type-level member below is delegated to this wrapper, so it must be built from
            // the same node and type system as the attribute-based members.
            this.nodeType = new OpcClientNodeTypeInfo(node, typeSystem);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientVariableTypeInfo"/> class.
        /// </summary>
        /// <param name="node">The node being described by the resulting information.</param>
        /// <param name="baseType">The base type information of the node being described.</param>
        /// <param name="typeSystem">The type system containing the node description used to fill the resulting information.</param>
        public OpcClientVariableTypeInfo(OpcVariableTypeNodeInfo node, OpcNodeTypeInfo baseType, OpcClientNodeTypeSystem typeSystem)
            : this(node, typeSystem)
        {
            // Both fields are assigned again after the chained constructor, replacing the nodeType
            // built without a base type with one that carries the given base type; readonly fields
            // may still be reassigned inside a constructor.
            this.node = node;
            this.nodeType = new OpcClientNodeTypeInfo(node, baseType, typeSystem);
        }

        /// <summary>
        /// Gets the number of dimensions and the length of each dimension for an
        /// array variable.
        /// </summary>
        /// <returns>
        /// A list of positive integers that indicate the length of each dimension, 
        /// or <c>null</c>, if the variable does not define any dimensions.
        /// </returns>
        public override uint[] ArrayDimensions
        {
            // Yields null both when the attribute is absent and when its value does not convert to
            // uint[].
            get { return this.node.Attribute(OpcAttribute.ArrayDimensions)?.Value?.As<uint[]>(null); }
        }

        /// <summary>
        /// Gets the base type information of the node instance, that is providing the description.
        /// </summary>
        public override OpcNodeTypeInfo BaseType
        {
            get { return this.nodeType.BaseType; }
        }

        /// <summary>
        /// Gets the node ID of the data type used by the variable.
        /// </summary>
        public override OpcNodeId DataTypeId
        {
            get
            {
                // A missing attribute or value gives OpcNodeId.Null rather than null, so callers
                // need no null check.
                return this.node
                    .Attribute(Opc.DaldaNix.OpcAttribute.DataType)?.Value?.As<OpcNodeId>(null)
                    ?? OpcNodeId.Null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the resulting object can be instantiated.
        /// </summary>
        /// <value>
        /// <c>true</c> if the resulting object is abstract and cannot be instantiated; otherwise, <c>false</c>.
        /// </value>
        public override bool IsAbstract
        {
            get { return this.nodeType.IsAbstract; }
        }

        /// <summary>
        /// Gets whether the user has the permission to write the node instance.
        /// </summary>
        public override OpcAttributeWriteAccess UserWriteAccess
        {
            get { return this.nodeType.UserWriteAccess; }
        }

        /// <summary>
        /// Gets the rank of elements for an array variable.
        /// </summary>
        public override int ValueRank
        {
            // A missing attribute gives -2, the OPC UA value rank for Any; a value that is present
            // but not convertible gives the fallback 0 passed to As.
            get { return this.node.Attribute(OpcAttribute.ValueRank)?.Value?.As<int>(0) ?? -2; }
        }

        /// <summary>
        /// Gets whether the node instance is writable.
        /// </summary>
        /// <value>
        /// A <see cref="OpcAttributeWriteAccess"/> value indicating how the node instance is writable.
        /// </value>
        public override OpcAttributeWriteAccess WriteAccess
        {
            get { return this.nodeType.WriteAccess; }
        }

        /// <summary>
        /// Gets the server value of the requested attribute.
        /// </summary>
        /// <param name="attribute">
        /// Defines the attribute being read from the server.
        /// </param>
        public override object AttributeValue(OpcAttribute attribute)
        {
            // Only the Value attribute is read live from the server, costing one read request per
            // call; all other attributes are answered by the base class.
            if (attribute == OpcAttribute.Value)
            {
                var readValue = this.node.Context.Client.ReadNode(this.node.NodeId, OpcAttribute.Value);
                return readValue.Value;
            }
            else
            {
                return base.AttributeValue(attribute);
            }
        }

        /// <summary>
        /// Enumerates the nodes below the node given to the constructor reference filtered as
        /// children.
        /// </summary>
        public override IEnumerable<IOpcNodeInfo> Children()
        {
            return this.nodeType.Children(this);
        }

        /// <summary>
        /// Gets the description associated with the resulting node.
        /// </summary>
        public override IEnumerable<OpcText> Descriptions()
        {
            return this.nodeType.Descriptions();
        }

        /// <summary>
        /// Gets the display names of the resulting node.
        /// </summary>
        public override IEnumerable<OpcText> DisplayNames()
        {
            return this.nodeType.DisplayNames();
        }
    }
}
