/*
 * Type categories. ObjectType is zero, so it is the default.
 */
namespace Opc.DaldaNix
{
    public enum OpcTypeCategory
    {
        ObjectType = 0,
        VariableType = 1,
        DataType = 2,
    }
}
