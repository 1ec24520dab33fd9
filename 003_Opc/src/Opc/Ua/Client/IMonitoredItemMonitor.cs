/*
 * Declares a callback interface whose New method receives a monitored item.
 */
namespace Opc.Ua.Client
{
    internal interface IMonitoredItemMonitor
    {
        void New(MonitoredItem monitoredItem);
    }
}
