// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification (NodeIds of namespace 0).
namespace Opc.Ua
{
    /// <summary>The numeric ids of the standard ObjectType nodes.</summary>
    public static partial class ObjectTypes
    {
        public const uint StateType = 2307;
        public const uint TransitionType = 2310;
    }

    /// <summary>The numeric ids of the standard VariableType nodes.</summary>
    static partial class VariableTypes
    {
        public const uint TwoStateDiscreteType = 2373;
        public const uint MultiStateDiscreteType = 2376;
    }

    /// <summary>The numeric ids of the standard DataType nodes.</summary>
    public static partial class DataTypes
    {
        public const uint NodeId = 17;
        public const uint QualifiedName = 20;
        public const uint BaseDataType = 24;
        public const uint EUInformation = 887;
        public const uint Union = 12756;
    }
}
