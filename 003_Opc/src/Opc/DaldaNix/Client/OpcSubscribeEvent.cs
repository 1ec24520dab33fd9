/*
 * Describes a subscription to events raised by a node and turns it into a monitored item whose
 * EventReceived notifications go to the caller's handler. The constructors follow the data change
 * subscription: raw ids with an optional namespace index become an OpcNodeId, and the attribute
 * defaults to OpcAttribute.EventNotifier. All chains end in the two constructors that call the
 * OpcSubscribeNode base. There is no trigger shorthand here, so a filter must be given as an
 * OpcEventFilter. CreateMonitoredItem lets the base build the item, then overwrites a fixed set of
 * its properties before attaching the handler.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix.Client {

    [DebuggerDisplay("Subscribe.Event: {NodeId}:{Attribute}")]
    public class OpcSubscribeEvent : OpcSubscribeNode {
        /// <summary>
        /// Handler fixed at construction. It may be null, and then CreateMonitoredItem attaches
        /// nothing.
        /// </summary>
        private readonly OpcEventReceivedEventHandler onEvent;

        /// <summary>
        /// The raw id is wrapped by the one-argument OpcNodeId constructor, and the chain continues
        /// at the OpcNodeId overload, which supplies EventNotifier.
        /// </summary>
        public OpcSubscribeEvent(Byte[] nodeId, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), received) { }
        public OpcSubscribeEvent(Guid nodeId, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), received) { }
        public OpcSubscribeEvent(Int32 nodeId, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), received) { }
        public OpcSubscribeEvent(UInt32 nodeId, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), received) { }
        /// <summary>
        /// A plain string id goes through OpcNodeId.FromText, unlike the namespaced
        /// string overloads further down.
        /// </summary>
        public OpcSubscribeEvent(String nodeId, OpcEventReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), received) { }

        /// <summary>
        /// The caller's attribute replaces the EventNotifier default; the id handling is unchanged.
        /// </summary>
        public OpcSubscribeEvent(Byte[] nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, received) { }
        public OpcSubscribeEvent(Guid nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, received) { }
        public OpcSubscribeEvent(Int32 nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, received) { }
        public OpcSubscribeEvent(UInt32 nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, received) { }
        public OpcSubscribeEvent(String nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), attribute, received) { }

        /// <summary>
        /// With a namespace index, string ids go through the two-argument OpcNodeId constructor
        /// like every other id type, not through FromText.
        /// </summary>
        public OpcSubscribeEvent(Byte[] nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }
        public OpcSubscribeEvent(Guid nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }
        public OpcSubscribeEvent(Int32 nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }
        public OpcSubscribeEvent(UInt32 nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }
        public OpcSubscribeEvent(String nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }

        public OpcSubscribeEvent(Byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }
        public OpcSubscribeEvent(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }
        public OpcSubscribeEvent(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }
        public OpcSubscribeEvent(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }
        public OpcSubscribeEvent(String nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }


        /// <summary>
        /// Filter overloads without a namespace index. The OpcEventFilter is passed on unchanged,
        /// and the attribute defaults to EventNotifier.
        /// </summary>
        public OpcSubscribeEvent(Byte[] nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), filter, received) { }
        public OpcSubscribeEvent(Guid nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), filter, received) { }
        public OpcSubscribeEvent(Int32 nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), filter, received) { }
        public OpcSubscribeEvent(UInt32 nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), filter, received) { }
        public OpcSubscribeEvent(String nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), filter, received) { }

        public OpcSubscribeEvent(Byte[] nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, filter, received) { }
        public OpcSubscribeEvent(Guid nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, filter, received) { }
        public OpcSubscribeEvent(Int32 nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, filter, received) { }
        public OpcSubscribeEvent(UInt32 nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, filter, received) { }
        public OpcSubscribeEvent(String nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), attribute, filter, received) { }


        /// <summary>
        /// Namespace index with a filter. Here too a string id reaches the two-argument OpcNodeId
        /// constructor rather than FromText.
        /// </summary>
        public OpcSubscribeEvent(Byte[] nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeEvent(Guid nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeEvent(Int32 nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeEvent(UInt32 nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeEvent(String nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }

        public OpcSubscribeEvent(Byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeEvent(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeEvent(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeEvent(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeEvent(String nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }


        /// <summary>
        /// The default for overloads without an attribute is EventNotifier, where the data change
        /// subscription uses Value.
        /// </summary>
        public OpcSubscribeEvent(OpcNodeId nodeId, OpcEventReceivedEventHandler received) : this(nodeId, OpcAttribute.EventNotifier, received) { }
        /// <summary>
        /// Terminal constructor without a filter. Only the node id and attribute reach the base,
        /// and the handler is stored as given, null included.
        /// </summary>
        public OpcSubscribeEvent(OpcNodeId nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) : base(nodeId, attribute) {
            this.onEvent = received;
        }

        public OpcSubscribeEvent(OpcNodeId nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) : this(nodeId, OpcAttribute.EventNotifier, filter, received) { }
        /// <summary>
        /// Terminal constructor with a filter. The filter goes to the base constructor, and this
        /// class keeps no copy of it.
        /// </summary>
        public OpcSubscribeEvent(OpcNodeId nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) : base(nodeId, attribute, filter) {
            this.onEvent = received;
        }

        /// <summary>
        /// The base builds the item first, so every assignment below replaces whatever the base put
        /// in that property.
        /// </summary>
        internal override OpcMonitoredItem CreateMonitoredItem(OpcClient client) {
            OpcMonitoredItem monitoredItem = base.CreateMonitoredItem(client);

            // The category is set to Object whichever attribute the subscription was built with.
            monitoredItem.NodeCategory = OpcNodeCategory.Object;

            // DisplayName, RelativePath, IndexRange and Encoding are each cleared to null here and
            // below, so any value the base set on them is dropped from the event item.
            monitoredItem.DisplayName = null;

            monitoredItem.RelativePath = null;

            monitoredItem.IndexRange = null;

            monitoredItem.Encoding = null;

            // The monitoring mode is forced to Reporting regardless of what the base chose.
            monitoredItem.MonitoringMode = OpcMonitoringMode.Reporting;

            // The sampling interval is set to 0 for every event subscription.
            monitoredItem.SamplingInterval = 0;

            // 0xFFFFFFFFu is UInt32.MaxValue, which is 4294967295. Compare this with the fixed
            // 1000 that the data change subscription uses.
            monitoredItem.QueueSize = 0xFFFFFFFFu;


            // Without a handler the item is still returned, with nothing attached to
            // EventReceived. Each call attaches the stored handler to the item it received from
            // the base in that call.
            if (this.onEvent != null) {
                monitoredItem.EventReceived += this.onEvent;
            }

            return monitoredItem;
        }
    }

}
