using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a variable node that has the AnalogItemType DataVariableType.
    /// </summary>
    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public class OpcAddAnalogItemNode : OpcAddDataItemNode
    {
        /// <summary>
        /// Engineering unit, EU range and instrument range are only held here. EnumerateItems
        /// passes nothing beyond the base items, so these fields add no attribute items of their
        /// own.
        /// </summary>
        private OpcEngineeringUnitInfo m_engineeringUnit;
        private OpcValueRange m_engineeringUnitRange;
        private OpcValueRange m_instrumentRange;

        #region Constructors, Destructor, Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        public OpcAddAnalogItemNode(OpcName name)
            : this(name, OpcNodeId.Null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, Object value)
            : this(name, OpcNodeId.Null, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name and branch identifier.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The branch identifier of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name, branch identifier, and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The branch identifier of the node.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, Object value)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name, identifier, and parent identifier.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name, identifier, parent identifier, and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, Object value)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name, identifier, parent identifier, and reference identifier.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="referenceType">The reference identifier of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(name, nodeId, parentNodeId, referenceType, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name, identifier, parent identifier, reference identifier, and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="referenceType">The reference identifier of the node.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, Object value)
            : base(OpcVariableType.AnalogItem, name, nodeId, parentNodeId, referenceType, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name, identifier, parent identifier, and reference type identifier.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="referenceTypeId">The reference type node identifier of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(name, nodeId, parentNodeId, referenceTypeId, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode"/> class using the specified name, identifier, parent identifier, reference type identifier, and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="referenceTypeId">The reference type node identifier of the node.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, Object value)
            : base(OpcVariableType.AnalogItem, name, nodeId, parentNodeId, referenceTypeId, value)
        { }

        #endregion

        /// <summary>
        /// Gets the value that represents the units of the variable.
        /// </summary>
        public OpcEngineeringUnitInfo EngineeringUnit
        {
            get { return m_engineeringUnit; }
            set { m_engineeringUnit = value; }
        }

        /// <summary>
        /// Gets the value that represents the high and low values expected for the variable.
        /// </summary>
        public OpcValueRange EngineeringUnitRange
        {
            get { return m_engineeringUnitRange; }
            set { m_engineeringUnitRange = value; }
        }

        /// <summary>
        /// Gets the value that represents the roll over range of an instrument.
        /// </summary>
        public OpcValueRange InstrumentRange
        {
            get { return m_instrumentRange; }
            set { m_instrumentRange = value; }
        }

        /// <summary>
        /// Returns exactly the base items; the three analog properties are not added.
        /// </summary>
        internal override IEnumerable<(String, OpcAttribute, Object, Func<OpcNodeId, OpcAddNode>)> EnumerateItems()
        {
            return base.EnumerateItems();
        }
    }

    /// <summary>
    /// Represents a variable node that has the AnalogItemType DataVariableType.
    /// </summary>
    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public class OpcAddAnalogItemNode<T> : OpcAddAnalogItemNode
    {
        #region Constructors, Destructor, Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        public OpcAddAnalogItemNode(OpcName name)
            : this(name, OpcNodeId.Null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, T value)
            : this(name, OpcNodeId.Null, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name and branch identifier.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The branch identifier of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name, branch identifier, and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The branch identifier of the node.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, T value)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name, identifier, and parent identifier.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name, identifier, parent identifier, and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, T value)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name, identifier, parent identifier, and reference identifier.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="referenceType">The reference identifier of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(name, nodeId, parentNodeId, referenceType, default(T))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name, identifier, parent identifier, reference identifier, and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="referenceType">The reference identifier of the node.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, T value)
            : base(name, nodeId, parentNodeId, referenceType, value)
        {
            // Sets the value again through the typed path after the base constructor has stored it
            // as an object, so the value data is checked against T.
            this.SetValidatedValueData(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name, identifier, parent identifier, and reference type identifier.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="referenceTypeId">The reference type node identifier of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(name, nodeId, parentNodeId, referenceTypeId, default(T))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddAnalogItemNode{T}"/> class using the specified name, identifier, parent identifier, reference type identifier, and initial value.
        /// </summary>
        /// <param name="name">The node's browse name.</param>
        /// <param name="nodeId">The node identifier of the node.</param>
        /// <param name="parentNodeId">The parent node identifier of the node.</param>
        /// <param name="referenceTypeId">The reference type node identifier of the node.</param>
        /// <param name="value">The initial value of the node.</param>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, T value)
            : base(name, nodeId, parentNodeId, referenceTypeId, value)
        {
            // Same typed re-validation as the other value constructor.
            this.SetValidatedValueData(value);
        }

        #endregion

        /// <summary>
        /// Gets the data type identifier enumeration item for the node value.
        /// </summary>
        public override OpcDataType? DataType
        {
            get
            {
                var dataType = base.DataType;
                // Only when no data type was given is it derived from T through its built-in type.
                // For example, T = Double gives the Double built-in type, and a set data type
                // always takes precedence.
                if (dataType == null || dataType == OpcDataType.Null)
                {
                    var typeInfo = TypeInfo.Construct(typeof(T));
                    dataType = (OpcDataType)typeInfo.BuiltInType;
                }
                return dataType;
            }
            set => base.DataType = value;
        }

        /// <summary>
        /// Gets the value of the node.
        /// </summary>
        public new T Value
        {
            // A direct cast: it throws if the stored object is not a T, and if the stored value is
            // null while T is a value type.
            get { return (T)base.Value; }
            set { base.Value = value; }
        }
    }
}
