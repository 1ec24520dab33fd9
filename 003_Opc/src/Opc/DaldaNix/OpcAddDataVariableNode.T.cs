/*
 * Typed base-data-variable add-node. Public constructors fix the variable type to
 * BaseDataVariable, and protected ones let derived kinds pass their own. Every chain reaches one
 * of two constructors that give the value, boxed, to the non-generic data-variable base and then
 * call SetNodeId with it. Missing arguments become a null node id, the objects folder as parent, a
 * has-component reference and default(T). DataType falls back to the built-in type derived from T,
 * and Value is the base object cast to T.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.DataVariableNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public class OpcAddDataVariableNode<T> : OpcAddDataVariableNode
    {
        public OpcAddDataVariableNode(OpcName name)
            : this(name, OpcNodeId.Null)
        {
        }

        public OpcAddDataVariableNode(OpcName name, T value)
            : this(name, OpcNodeId.Null, value)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, T value)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, T value)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        /// <summary>
        /// Unlike the data-item variant, the public overloads without a value jump straight to the
        /// protected chain end with default(T), skipping the intermediate protected overloads.
        /// </summary>
        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(OpcVariableType.BaseDataVariable, name, nodeId, parentNodeId, referenceType, default(T))
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, T value)
            : this(OpcVariableType.BaseDataVariable, name, nodeId, parentNodeId, referenceType, value)
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(OpcVariableType.BaseDataVariable, name, nodeId, parentNodeId, referenceTypeId, default(T))
        {
        }

        public OpcAddDataVariableNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, T value)
            : this(OpcVariableType.BaseDataVariable, name, nodeId, parentNodeId, referenceTypeId, value)
        {
        }

        /// <summary>
        /// The protected overloads repeat the public defaults but keep the caller's variable type
        /// through the whole chain.
        /// </summary>
        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name)
            : this(type, name, OpcNodeId.Null)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, T value)
            : this(type, name, OpcNodeId.Null, value)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, T value)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, T value)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(type, name, nodeId, parentNodeId, referenceType, default(T))
        {
        }

        /// <summary>
        /// This is the end of the chain for a reference type given as an enum. SetNodeId runs after
        /// the base constructor and receives default(T) when the caller gave no value.
        /// </summary>
        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, T value)
            : base(type, name, nodeId, parentNodeId, referenceType, value)
        {
            SetNodeId(value);
        }

        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(type, name, nodeId, parentNodeId, referenceTypeId, default(T))
        {
        }

        /// <summary>
        /// Same end point for a reference type given as a node id.
        /// </summary>
        protected OpcAddDataVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, T value)
            : base(type, name, nodeId, parentNodeId, referenceTypeId, value)
        {
            SetNodeId(value);
        }

        /// <summary>
        /// The fallback applies only when the base returns OpcDataType.Null. For example, T =
        /// string makes TypeInfo.Construct report BuiltInType.String, whose number is cast to
        /// OpcDataType. An unset (null) base value is passed through.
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
        /// A typed view of the base Value. The getter's cast throws InvalidCastException when the
        /// stored object is not a T, and unboxing null into a value-type T throws
        /// NullReferenceException.
        /// </summary>
        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }
    }
}
