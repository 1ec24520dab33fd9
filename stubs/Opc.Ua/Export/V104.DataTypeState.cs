// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.

namespace Opc.Ua.v104
{
    /// <summary>A data type node that holds its definition as a structure or enumeration definition.</summary>
    public partial class DataTypeState : BaseTypeState
    {
        public DataTypeState() : base(NodeClass.DataType)
        {
        }

        public DataTypeDefinition DataTypeDefinition { get; set; }
    }
}
