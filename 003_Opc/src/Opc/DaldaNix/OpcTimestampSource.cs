/*
 * Timestamp source choices. Value is zero, so it is the default.
 */
namespace Opc.DaldaNix
{
    public enum OpcTimestampSource
    {
        Value = 0,
        MinValue = 1,
        UtcNow = 2,
        Now = 3,
        MaxValue = 4,
    }
}
