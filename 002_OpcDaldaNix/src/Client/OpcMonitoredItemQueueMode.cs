/*
 * Choice between two queue modes: DiscardOldest (0) and DiscardLatest (1).
 */
namespace Opc.DaldaNix.Client
{
    public enum OpcMonitoredItemQueueMode
    {
        DiscardOldest,

        DiscardLatest
    }
}
