/*
 * Which timestamps to return. Source is zero, so it is the default.
 */
namespace Opc.DaldaNix
{
    public enum OpcTimestampsToReturn
    {
        Source = 0,
        Server = 1,
        Both = 2,
        Neither = 3,
    }
}
