// Stand-in of the OPC UA stack, written from this project's callers (the node manager proxy of an
// OpcNodeManager, which tells the array items apart by their classes) and the data access model of
// the public OPC UA specification (part 8).
namespace Opc.Ua
{
    #region Array items
    /// <summary>An item whose value is an array, with its ranges, title and axis scale.</summary>
    public partial class ArrayItemState : DataItemState
    {
        public ArrayItemState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(12021u);
    }

    /// <summary>An array item of y values over an x axis.</summary>
    public partial class YArrayItemState : ArrayItemState
    {
        public YArrayItemState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(12029u);
    }

    /// <summary>An array item of x/y pairs.</summary>
    public partial class XYArrayItemState : ArrayItemState
    {
        public XYArrayItemState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(12038u);
    }

    /// <summary>An array item holding an image (two axes).</summary>
    public partial class ImageItemState : ArrayItemState
    {
        public ImageItemState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(12047u);
    }

    /// <summary>An array item holding a cube (three axes).</summary>
    public partial class CubeItemState : ArrayItemState
    {
        public CubeItemState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(12057u);
    }

    /// <summary>An array item of any number of dimensions.</summary>
    public partial class NDimensionArrayItemState : ArrayItemState
    {
        public NDimensionArrayItemState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(12068u);
    }
    #endregion

    public abstract partial class BaseVariableState
    {
        /// <summary>Applies the index range to the value; a data encoding other than the default is not supported.</summary>
        public static ServiceResult ApplyIndexRangeAndDataEncoding(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value)
        {
            if (!QualifiedName.IsNull(dataEncoding) && dataEncoding.Name != "Default Binary") {
                return StatusCodes.BadDataEncodingUnsupported;
            }
            if (indexRange != NumericRange.Empty) {
                var result = indexRange.ApplyRange(ref value);
                if (StatusCode.IsBad(result)) {
                    return result;
                }
            }
            return ServiceResult.Good;
        }
    }
}
