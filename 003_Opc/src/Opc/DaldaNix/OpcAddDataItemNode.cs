/*
 * Describes a data item to be added. Constructors choose the variable type: DataItem for the
 * public ones, or any type for the protected ones used by derived kinds. They pass name, ids,
 * reference and value to the variable base, falling back to a null node id, the objects folder, a
 * has-component reference and a null value. Two optional settings, Definition and ValuePrecision,
 * are held in fields. GetNodeAttributes appends one entry for each setting that is set, and the
 * factory in each entry builds a property node under a parent id supplied later.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.DataItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddDataItemNode : OpcAddVariableNode
    {
        /// <summary>
        /// Null means unset; only a non-null definition is turned into a property node.
        /// </summary>
        private string definitionValue;
        /// <summary>
        /// This is nullable, so a precision of 0.0 still yields a property entry while null yields
        /// none.
        /// </summary>
        private double? valuePrecisionValue;

        public OpcAddDataItemNode(OpcName name)
            : this(name, OpcNodeId.Null)
        {
        }

        public OpcAddDataItemNode(OpcName name, object value)
            : this(name, OpcNodeId.Null, value)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, object value)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        /// <summary>
        /// The public reference-type overloads hand DataItem to the protected chain. The
        /// analog-item subclass enters that chain with its own variable type instead.
        /// </summary>
        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(OpcVariableType.DataItem, name, nodeId, parentNodeId, referenceType)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
            : this(OpcVariableType.DataItem, name, nodeId, parentNodeId, referenceType, value)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(OpcVariableType.DataItem, name, nodeId, parentNodeId, referenceTypeId)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
            : this(OpcVariableType.DataItem, name, nodeId, parentNodeId, referenceTypeId, value)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name)
            : this(type, name, OpcNodeId.Null)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, object value)
            : this(type, name, OpcNodeId.Null, value)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, object value)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(type, name, nodeId, parentNodeId, referenceType, null)
        {
        }

        /// <summary>
        /// This is the end of the chain for a reference type given as an enum. Apart from the
        /// variable type, everything is forwarded unchanged.
        /// </summary>
        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
            : base(type, name, nodeId, parentNodeId, referenceType, value) 
        {
            // Nothing else here.
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(type, name, nodeId, parentNodeId, referenceTypeId, null)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
            : base(type, name, nodeId, parentNodeId, referenceTypeId, value)
        {
            // Nothing else here.
        }

        public string Definition
        {
            get { return definitionValue; }
            set { definitionValue = value; }
        }

        public double? ValuePrecision
        {
            get { return valuePrecisionValue; }
            set { valuePrecisionValue = value; }
        }

        /// <summary>
        /// A lazy iterator that yields the base entries first, then Definition and then
        /// ValuePrecision, each only when set. For example, Definition = "m/s" with no precision
        /// gives the base entries plus one Definition entry. The factories are lambdas over this,
        /// so they read the property values current when invoked, not the values seen during
        /// enumeration.
        /// </summary>
        internal override IEnumerable<(string, OpcAttribute, object, System.Func<OpcNodeId, OpcAddNode>)> GetNodeAttributes()
        {
            foreach ((string nameString, OpcAttribute attribute, object value, System.Func<OpcNodeId, OpcAddNode> factoryMethod) in base.GetNodeAttributes())
            {
                yield return (nameString, attribute, value, factoryMethod);
            }
            if (this.Definition != null)
            {
                yield return ("Definition", OpcAttribute.Value, this.Definition, (parentNodeId) => this.CreateDefinitionNode(parentNodeId));
            }
            if (this.ValuePrecision != null)
            {
                yield return ("ValuePrecision", OpcAttribute.Value, this.ValuePrecision, (parentNodeId) => this.CreateValuePrecisionNode(parentNodeId));
            }
        }

        /// <summary>
        /// Builds a string property named Definition, with a null node id, under the given parent.
        /// The literal name is converted through the OpcName cast.
        /// </summary>
        private OpcAddNode CreateDefinitionNode(OpcNodeId parentNodeId)
        {
            return new OpcAddPropertyNode<string>(
                name: (OpcName)"Definition",
                nodeId: OpcNodeId.Null,
                parentNodeId: parentNodeId,
                value: this.Definition);
        }

        /// <summary>
        /// This unwraps ValuePrecision with .Value, which throws InvalidOperationException if the
        /// property was set back to null after the entry was yielded but before this factory runs.
        /// </summary>
        private OpcAddNode CreateValuePrecisionNode(OpcNodeId parentNodeId)
        {
            return new OpcAddPropertyNode<double>(
                name: (OpcName)"ValuePrecision",
                nodeId: OpcNodeId.Null,
                parentNodeId: parentNodeId,
                value: this.ValuePrecision.Value);
        }
    }
}
