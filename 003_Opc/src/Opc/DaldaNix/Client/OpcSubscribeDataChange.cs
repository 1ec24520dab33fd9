/*
 * Describes a subscription to one attribute of a node and turns that description into a monitored
 * item whose changes go to the caller's handler. The many constructors only normalise their
 * inputs. A raw id (byte array, Guid, signed or unsigned integer, or string), with an optional
 * namespace index, becomes an OpcNodeId. A bare trigger is wrapped in a new OpcDataChangeFilter,
 * and a missing attribute defaults to OpcAttribute.Value. Every chain ends in one of the three
 * constructors that call the OpcSubscribeNode base and store the handler. CreateMonitoredItem
 * later lets the base build the item, then overwrites its category and queue size and attaches the
 * stored handler.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix.Client {

    /// <summary>
    /// The debugger summary shows the subscribed node id and attribute, read through NodeId and
    /// Attribute members that this class does not declare itself.
    /// </summary>
    [DebuggerDisplay("Subscribe.DataChange: {NodeId}:{Attribute}")]
    public class OpcSubscribeDataChange : OpcSubscribeNode {
        /// <summary>
        /// Handler fixed at construction for the life of the subscription. It may be null, and then
        /// CreateMonitoredItem attaches nothing.
        /// </summary>
        private readonly OpcDataChangeReceivedEventHandler onDataChange;

        /// <summary>
        /// These overloads take neither a namespace index nor an attribute. The raw id goes to the
        /// one-argument OpcNodeId constructor, and the chain continues at the OpcNodeId overload,
        /// which supplies OpcAttribute.Value.
        /// </summary>
        public OpcSubscribeDataChange(Byte[] nodeId, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), received) { }
        public OpcSubscribeDataChange(Guid nodeId, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), received) { }
        public OpcSubscribeDataChange(Int32 nodeId, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), received) { }
        /// <summary>
        /// A plain string id goes through OpcNodeId.FromText rather than the OpcNodeId
        /// constructor that the other id types use.
        /// </summary>
        public OpcSubscribeDataChange(String nodeId, OpcDataChangeReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), received) { }

        /// <summary>
        /// The ids are handled as in the group above, but the caller's attribute is passed through
        /// in place of the Value default.
        /// </summary>
        public OpcSubscribeDataChange(Byte[] nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, received) { }
        public OpcSubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, received) { }
        public OpcSubscribeDataChange(Int32 nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, received) { }
        public OpcSubscribeDataChange(String nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), attribute, received) { }

        /// <summary>
        /// With a namespace index, every id type goes through the two-argument OpcNodeId
        /// constructor, strings included. So a string here never passes through FromText, unlike
        /// the plain string overloads above.
        /// </summary>
        public OpcSubscribeDataChange(Byte[] nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }
        public OpcSubscribeDataChange(Guid nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }
        public OpcSubscribeDataChange(Int32 nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }
        public OpcSubscribeDataChange(String nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), received) { }

        /// <summary>
        /// Namespace index and attribute both given. The built OpcNodeId and the attribute go
        /// straight to the terminal constructor that takes no filter.
        /// </summary>
        public OpcSubscribeDataChange(Byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }
        public OpcSubscribeDataChange(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }
        public OpcSubscribeDataChange(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }
        public OpcSubscribeDataChange(String nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, received) { }


        /// <summary>
        /// The filter overloads come in pairs. One member takes a ready OpcDataChangeFilter; the
        /// other takes a trigger and wraps it in new OpcDataChangeFilter(trigger). Both then
        /// continue at the OpcNodeId filter overload, which supplies OpcAttribute.Value. Each call
        /// of a trigger overload builds its own filter instance.
        /// </summary>
        public OpcSubscribeDataChange(Byte[] nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), filter, received) { }
        public OpcSubscribeDataChange(Byte[] nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(Guid nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), filter, received) { }
        public OpcSubscribeDataChange(Guid nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(Int32 nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), filter, received) { }
        public OpcSubscribeDataChange(Int32 nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), filter, received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(String nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), filter, received) { }
        public OpcSubscribeDataChange(String nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), new OpcDataChangeFilter(trigger), received) { }

        /// <summary>
        /// Attribute plus filter or trigger. The attribute is kept as given, and a trigger is
        /// wrapped before chaining, as above.
        /// </summary>
        public OpcSubscribeDataChange(Byte[] nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, filter, received) { }
        public OpcSubscribeDataChange(Byte[] nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, filter, received) { }
        public OpcSubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(Int32 nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, filter, received) { }
        public OpcSubscribeDataChange(Int32 nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, filter, received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId), attribute, new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(String nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), attribute, filter, received) { }
        public OpcSubscribeDataChange(String nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(OpcNodeId.FromText(nodeId), attribute, new OpcDataChangeFilter(trigger), received) { }

        /// <summary>
        /// Namespace index with filter or trigger. String ids take the two-argument OpcNodeId
        /// constructor here too, not FromText.
        /// </summary>
        public OpcSubscribeDataChange(Byte[] nodeId, Int32 namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeDataChange(Byte[] nodeId, Int32 namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(Guid nodeId, Int32 namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeDataChange(Guid nodeId, Int32 namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(Int32 nodeId, Int32 namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeDataChange(Int32 nodeId, Int32 namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, Int32 namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, Int32 namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(String nodeId, Int32 namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), filter, received) { }
        public OpcSubscribeDataChange(String nodeId, Int32 namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), new OpcDataChangeFilter(trigger), received) { }

        /// <summary>
        /// All choices given: id, namespace index, attribute and filter or trigger. These chain to
        /// the terminal constructors that take both an attribute and a filter.
        /// </summary>
        public OpcSubscribeDataChange(Byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeDataChange(Byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeDataChange(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeDataChange(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeDataChange(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, new OpcDataChangeFilter(trigger), received) { }
        public OpcSubscribeDataChange(String nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, filter, received) { }
        public OpcSubscribeDataChange(String nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, new OpcDataChangeFilter(trigger), received) { }

        /// <summary>
        /// The default for overloads without an attribute is OpcAttribute.Value. The event
        /// subscription in the next file defaults to EventNotifier instead.
        /// </summary>
        public OpcSubscribeDataChange(OpcNodeId nodeId, OpcDataChangeReceivedEventHandler received) : this(nodeId, OpcAttribute.Value, received) { }
        /// <summary>
        /// Terminal constructor without a filter, so the base receives only the node id and
        /// attribute. The handler is stored as given, and null is accepted.
        /// </summary>
        public OpcSubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) : base(nodeId, attribute) {
            this.onDataChange = received;
        }

        /// <summary>
        /// A filter without an attribute delegates with OpcAttribute.Value.
        /// </summary>
        public OpcSubscribeDataChange(OpcNodeId nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : this(nodeId, OpcAttribute.Value, filter, received) { }
        /// <summary>
        /// A trigger without an attribute is wrapped into a new filter and passed, together with
        /// OpcAttribute.Value, to the terminal constructor that takes a filter.
        /// </summary>
        public OpcSubscribeDataChange(OpcNodeId nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : this(nodeId, OpcAttribute.Value, new OpcDataChangeFilter(trigger), received) { }
        /// <summary>
        /// Terminal constructor with a filter. The filter is handed to the base constructor, and
        /// this class keeps no copy of it.
        /// </summary>
        public OpcSubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) : base(nodeId, attribute, filter) {
            this.onDataChange = received;
        }

        /// <summary>
        /// Calls the base directly with a freshly wrapped filter rather than chaining through the
        /// filter constructor above. It ends in the same state as passing new
        /// OpcDataChangeFilter(trigger) to that constructor.
        /// </summary>
        public OpcSubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) : base(nodeId, attribute, new OpcDataChangeFilter(trigger)) {
            this.onDataChange = received;
        }

        /// <summary>
        /// The base builds the item first, so each assignment below runs afterwards and replaces
        /// whatever the base had put in that property.
        /// </summary>
        internal override OpcMonitoredItem CreateMonitoredItem(OpcClient client) {
            OpcMonitoredItem monitoredItem = base.CreateMonitoredItem(client);

            // The category is set to Variable whichever attribute the subscription was built with.
            monitoredItem.NodeCategory = OpcNodeCategory.Variable;

            // The queue size is fixed at 1000 for every data change subscription. No constructor
            // lets the caller choose it.
            monitoredItem.QueueSize = 1000L;


            // Without a handler the item is still returned, with nothing attached to
            // DataChangeReceived. Each call attaches the stored handler to the item it got from
            // the base in that call. So a subscription object used for several items delivers all
            // of their changes to the one handler.
            if (this.onDataChange != null) {
                monitoredItem.DataChangeReceived += this.onDataChange;
            }

            return monitoredItem;
        }
    }

}
