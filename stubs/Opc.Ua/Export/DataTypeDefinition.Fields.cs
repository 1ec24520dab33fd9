// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    /// <summary>A field of a data type definition: a structure field or an enumeration value.</summary>
    public partial interface IDataTypeField
    {
        string Name { get; }
        string SymbolicName { get; }
        LocalizedText Description { get; }
        NodeId DataType { get; }
        int ValueRank { get; }
        DataTypeDefinition Definition { get; }
    }

    public partial class DataTypeDefinition
    {
        /// <summary>The fields of the definition.</summary>
        public virtual IEnumerable<IDataTypeField> GetFields() => Enumerable.Empty<IDataTypeField>();
    }

    public partial class EnumDefinition
    {
        public override IEnumerable<IDataTypeField> GetFields() => Fields;
    }

    public partial class EnumField : IDataTypeField
    {
        string IDataTypeField.SymbolicName => Name;
        NodeId IDataTypeField.DataType => null;
        int IDataTypeField.ValueRank => ValueRanks.Scalar;
        DataTypeDefinition IDataTypeField.Definition => null;
    }
}

namespace Opc.Ua.v104
{
    public partial class StructureDefinition
    {
        public override IEnumerable<IDataTypeField> GetFields() => Fields;
    }

    public partial class StructureField : IDataTypeField
    {
        string IDataTypeField.SymbolicName => Name;
        Opc.Ua.DataTypeDefinition IDataTypeField.Definition => null;
    }
}
