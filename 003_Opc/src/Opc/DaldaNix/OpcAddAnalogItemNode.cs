/*
 * Describes an analog item to be added to the address space. The constructors fix the variable
 * type to AnalogItem and pass everything else to the data-item base, filling gaps with a null node
 * id, the objects folder, a has-component reference and a null value. Three optional settings are
 * held in plain fields: engineering unit, engineering-unit range and instrument range.
 * GetNodeAttributes extends the base's attribute stream with one entry for each setting that is
 * not null. Each entry carries a factory that builds the matching property node once a parent id
 * is known.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddAnalogItemNode : OpcAddDataItemNode
    {
        /// <summary>
        /// These fields stay null until set, and a null field adds no attribute entry and no
        /// property node.
        /// </summary>
        private OpcEngineeringUnitInfo engineeringUnitInfo;
        private OpcValueRange engineeringUnitRangeValue;
        private OpcValueRange instrumentRangeValue;

        public OpcAddAnalogItemNode(OpcName name)
            : this(name, OpcNodeId.Null)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, object value)
            : this(name, OpcNodeId.Null, value)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, object value)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(name, nodeId, parentNodeId, referenceType, null)
        {
        }

        /// <summary>
        /// This is the end of the chain for a reference type given as an enum. The AnalogItem
        /// variable type is supplied here, so no caller chooses it.
        /// </summary>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
            : base(
                OpcVariableType.AnalogItem,
                name, nodeId, parentNodeId,
                referenceType, value)
        {
            // Nothing else here.
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(name, nodeId, parentNodeId, referenceTypeId, null)
        {
        }

        /// <summary>
        /// Same end point for a reference type given as a node id, again with AnalogItem as the
        /// variable type.
        /// </summary>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
            : base(OpcVariableType.AnalogItem, name, nodeId, parentNodeId, referenceTypeId, value)
        {
            // Nothing else here.
        }

        public OpcEngineeringUnitInfo EngineeringUnit
        {
            get { return engineeringUnitInfo; }
            set { engineeringUnitInfo = value; }
        }

        public OpcValueRange EngineeringUnitRange
        {
            get { return engineeringUnitRangeValue; }
            set { engineeringUnitRangeValue = value; }
        }

        public OpcValueRange InstrumentRange
        {
            get { return instrumentRangeValue; }
            set { instrumentRangeValue = value; }
        }

        /// <summary>
        /// A lazy iterator: the base entries come first, in the base's order, then
        /// EngineeringUnits, EURange and InstrumentRange in that fixed order. Each property is read
        /// when the iterator reaches it, and each factory reads it again when invoked, so a change
        /// in between shows up in the created node. For example, with only InstrumentRange set, the
        /// result is the base entries plus one InstrumentRange entry.
        /// </summary>
        internal override IEnumerable<(string, OpcAttribute, object, System.Func<OpcNodeId, OpcAddNode>)> GetNodeAttributes()
        {
            foreach ((string nameString, OpcAttribute attribute, object value, System.Func<OpcNodeId, OpcAddNode> factoryMethod) in base.GetNodeAttributes())
            {
                yield return (nameString, attribute, value, factoryMethod);
            }
            if (this.EngineeringUnit != null)
            {
                // The tuple's first item is a literal string, while the property node takes its
                // name from the analog-item type definition. Each property node gets a null node
                // id, and its parent is whatever id the caller passes to the factory.
                yield return ("EngineeringUnits", OpcAttribute.Value, this.EngineeringUnit, (parentNodeId) => new OpcAddPropertyNode<OpcEngineeringUnitInfo>(
                    name: OpcAnalogItemType.TypeProperties.EngineeringUnitsProperty.Name,
                    nodeId: OpcNodeId.Null,
                    parentNodeId: parentNodeId,
                    value: this.EngineeringUnit));
            }
            if (this.EngineeringUnitRange != null)
            {
                yield return ("EURange", OpcAttribute.Value, this.EngineeringUnitRange, (parentNodeId) => new OpcAddPropertyNode<OpcValueRange>(
                    name: OpcAnalogItemType.TypeProperties.EURangeProperty.Name,
                    nodeId: OpcNodeId.Null,
                    parentNodeId: parentNodeId,
                    value: this.EngineeringUnitRange));
            }
            if (this.InstrumentRange != null)
            {
                yield return ("InstrumentRange", OpcAttribute.Value, this.InstrumentRange, (parentNodeId) => new OpcAddPropertyNode<OpcValueRange>(
                    name: OpcAnalogItemType.TypeProperties.InstrumentRangeProperty.Name,
                    nodeId: OpcNodeId.Null, 
                    parentNodeId: parentNodeId,
                    value: this.InstrumentRange));
            }
        }
    }
}
