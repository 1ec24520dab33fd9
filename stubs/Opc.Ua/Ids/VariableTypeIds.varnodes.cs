// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification (NodeIds of namespace 0).
namespace Opc.Ua
{
    public static partial class VariableTypeIds
    {
        public static readonly NodeId AnalogUnitType = new NodeId(17497u);
        public static readonly NodeId AnalogUnitRangeType = new NodeId(17570u);
    }
}
