/*
 * Typed data-item add-node. Public constructors fix the variable type to DataItem, while protected
 * ones take the variable type so derived node kinds can reuse the same chain. Each chain ends in
 * one of two constructors that pass the value, boxed, to the non-generic data-item base and then
 * call SetNodeId with it. Omitted arguments become a null node id, the objects folder as parent, a
 * has-component reference and default(T). DataType falls back to the type implied by T, and Value
 * is the base value cast to T.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.DataItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public class OpcAddDataItemNode<T> : OpcAddDataItemNode
    {
        public OpcAddDataItemNode(OpcName name)
            : this(name, OpcNodeId.Null)
        {
        }

        public OpcAddDataItemNode(OpcName name, T value)
            : this(name, OpcNodeId.Null, value)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, T value)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, T value)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        /// <summary>
        /// This goes through the protected overload that takes no value, and that overload supplies
        /// default(T).
        /// </summary>
        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(OpcVariableType.DataItem, name, nodeId, parentNodeId, referenceType)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, T value)
            : this(OpcVariableType.DataItem, name, nodeId, parentNodeId, referenceType, value)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(OpcVariableType.DataItem, name, nodeId, parentNodeId, referenceTypeId)
        {
        }

        public OpcAddDataItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, T value)
            : this(OpcVariableType.DataItem, name, nodeId, parentNodeId, referenceTypeId, value)
        {
        }

        /// <summary>
        /// The protected overloads mirror the public ones, with the variable type as the first
        /// argument and the same defaults.
        /// </summary>
        protected OpcAddDataItemNode(OpcVariableType type, OpcName name)
            : this(type, name, OpcNodeId.Null)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, T value)
            : this(type, name, OpcNodeId.Null, value)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, T value)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, T value)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(type, name, nodeId, parentNodeId, referenceType, default(T))
        {
        }

        /// <summary>
        /// This is one of two chain ends. SetNodeId sees the value only after the base has been
        /// constructed, and that includes the default(T) that arrives here when no value was given.
        /// </summary>
        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, T value) 
            : base(type, name, nodeId, parentNodeId, referenceType, value) 
        {
            SetNodeId(value);
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(type, name, nodeId, parentNodeId, referenceTypeId, default(T))
        {
        }

        protected OpcAddDataItemNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, T value)
            : base(type, name, nodeId, parentNodeId, referenceTypeId, value)
        {
            SetNodeId(value);
        }

        /// <summary>
        /// The fallback is used only when the base yields OpcDataType.Null. TypeInfo.Construct maps
        /// T to a built-in type, so T = double gives BuiltInType.Double, and that enum number is
        /// cast to OpcDataType. A null base value skips the fallback.
        /// </summary>
        public override OpcDataType? DataType
        {
            get 
            {
                OpcDataType? dataType = base.DataType;
                if (dataType == OpcDataType.Null)
                {
                    TypeInfo typeInfo = TypeInfo.Construct(typeof(T));
                    dataType = (OpcDataType) typeInfo.BuiltInType;
                }
                return dataType; 
            }
            set { base.DataType = value; }
        }

        /// <summary>
        /// This shadows the object-typed base Value. Through a reference typed as the base class,
        /// the object property is used instead, with no cast.
        /// </summary>
        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }
    }
}
