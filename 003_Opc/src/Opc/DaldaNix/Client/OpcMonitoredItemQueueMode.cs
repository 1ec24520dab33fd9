/*
 * Two choices naming which end of a monitored item's queue is discarded.
 */
namespace Opc.DaldaNix.Client
{
    public enum OpcMonitoredItemQueueMode
    {
        DiscardOldest = 0,
        DiscardLatest = 1,
    }
}
