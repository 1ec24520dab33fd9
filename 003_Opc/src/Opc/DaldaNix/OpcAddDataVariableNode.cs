/*
 * Describes a plain data variable to be added, with its value held as object. Public constructors
 * fix the variable type to BaseDataVariable, and protected ones take the variable type so derived
 * node kinds can reuse the same defaults. Omitted arguments become a null node id, the objects
 * folder as parent, a has-component reference and a null value. Every chain ends in one of two
 * constructors that forward all arguments to the variable base unchanged. Nothing else is added
 * here.
 */
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.DataVariableNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public class OpcAddDataVariableNode : OpcAddVariableNode
    {
        public OpcAddDataVariableNode(OpcName name) 
            : this(name, OpcNodeId.Null)
        {
        }

        public OpcAddDataVariableNode(OpcName name, object value)
            : this(name, OpcNodeId.Null, value)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, object value)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        /// <summary>
        /// The null is passed explicitly; with an OpcReferenceType argument, this call resolves to
        /// the object-value overload, not the node-id one.
        /// </summary>
        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(OpcVariableType.BaseDataVariable, name, nodeId, parentNodeId, referenceType, null)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
            : this(OpcVariableType.BaseDataVariable, name, nodeId, parentNodeId, referenceType, value)
        {
        }

        /// <summary>
        /// The node-id variant of the same shortcut straight to the protected chain end.
        /// </summary>
        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(OpcVariableType.BaseDataVariable, name, nodeId, parentNodeId, referenceTypeId, null)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
            : this(OpcVariableType.BaseDataVariable, name, nodeId, parentNodeId, referenceTypeId, value)
        {
        }

        /// <summary>
        /// The protected overloads carry the given variable type through the same defaults as the
        /// public ones.
        /// </summary>
        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name)
            : this(type, name, OpcNodeId.Null)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, object value)
            : this(type, name, OpcNodeId.Null, value)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, object value)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(type, name, nodeId, parentNodeId, referenceType, null)
        {
        }

        /// <summary>
        /// One of two chain ends; the two differ only in whether the reference is an
        /// OpcReferenceType or a reference-type node id.
        /// </summary>
        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
            : base(type, name, nodeId, parentNodeId, referenceType, value)
        {
            // Nothing else here.
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(type, name, nodeId, parentNodeId, referenceTypeId, null)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
            : base(type, name, nodeId, parentNodeId, referenceTypeId, value)
        {
            // Nothing else here.
        }
    }
}
