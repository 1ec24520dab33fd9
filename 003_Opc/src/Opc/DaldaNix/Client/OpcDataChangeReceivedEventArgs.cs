/*
 * Event data for one received data change, pairing the monitored item with the changed data-set
 * item. Both are rejected when null at construction, and Handled is the only value a handler can
 * change.
 */
namespace Opc.DaldaNix.Client;

public class OpcDataChangeReceivedEventArgs : EventArgs {

    private bool handled;
    private OpcDataChangeDataSetItem item;
    private OpcMonitoredItem monitoredItem;

    public OpcDataChangeReceivedEventArgs(OpcMonitoredItem monitoredItem, OpcDataChangeDataSetItem item) {
        ArgumentGuard.ThrowIfNullDeep(monitoredItem, nameof(monitoredItem), false);
        ArgumentGuard.ThrowIfNullDeep(item, nameof(item), false);

        this.monitoredItem = monitoredItem;
        this.item = item;
    }

    /// <summary>
    /// Starts false until a handler sets it.
    /// </summary>
    public bool Handled {
        get => handled;
        set => handled = value;
    }

    public OpcDataChangeDataSetItem Item => item;

    public OpcMonitoredItem MonitoredItem => monitoredItem;

}
