/*
 * Builds an analog-item add-node whose value is typed as T. Every constructor ends in one of two
 * constructors that hand the value, boxed, to the non-generic analog-item base and then call
 * SetNodeId with the same value. Arguments the caller leaves out are filled in along the chain: a
 * null node id, the objects folder as parent, a has-component reference and default(T) as value.
 * DataType falls back to a type derived from T, and Value reads and writes the base value through
 * a cast.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public class OpcAddAnalogItemNode<T> : OpcAddAnalogItemNode
    {
        public OpcAddAnalogItemNode(OpcName name)
            : this(name, OpcNodeId.Null)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, T value)
            : this(name, OpcNodeId.Null, value)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, T value)
            : this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, T value)
            : this(name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value)
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(name, nodeId, parentNodeId, referenceType, default(T))
        {
        }

        /// <summary>
        /// This is the end of the chain for a reference type given as an enum. The value reaches
        /// the base as object, and SetNodeId runs only after the base constructor has finished.
        /// </summary>
        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, T value)
            : base(
                name, nodeId, parentNodeId,
                referenceType, value)
        {
            SetNodeId(value);
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(name, nodeId, parentNodeId, referenceTypeId, default(T))
        {
        }

        public OpcAddAnalogItemNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, T value)
            : base(name, nodeId, parentNodeId, referenceTypeId, value)
        {
            SetNodeId(value);
        }

        /// <summary>
        /// The data type comes from T only when the base reports OpcDataType.Null. For T = int,
        /// TypeInfo.Construct gives BuiltInType.Int32, which is then cast by number to OpcDataType.
        /// An unset (null) base value does not equal OpcDataType.Null, so it is returned unchanged.
        /// </summary>
        public override OpcDataType? DataType
        {
            get
            {
                OpcDataType? dataType = base.DataType;
                if (dataType == OpcDataType.Null)
                {
                    TypeInfo typeInfo = TypeInfo.Construct(typeof(T));
                    dataType = (OpcDataType)typeInfo.BuiltInType;
                }
                return dataType; 
            }
            set { base.DataType = value; }
        }

        /// <summary>
        /// This hides the object-typed base Value. The getter's cast throws InvalidCastException if
        /// the stored object is not a T.
        /// </summary>
        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }
    }
}
