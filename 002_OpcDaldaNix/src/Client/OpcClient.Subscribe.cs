using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC UA client application instance that is associated with a specific endpoint.
    /// </summary>
    public partial class OpcClient
    {
        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(int nodeId) {
            // Every overload in this class only builds a command object and hands it on; none of
            // them validates the identifier, namespace index, attribute or filter itself. Rules
            // about those values live with OpcSubscribeNode and the steps it leads to. An int
            // literal such as 5 binds here by identity, while 5u binds to the uint overload that
            // follows.
            return SubscribeNode(new OpcSubscribeNode(nodeId));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(uint nodeId) {
            // Chosen only for uint arguments or uint constants, for example 5u. A plain int
            // variable never reaches this form, because the int overload above matches it exactly.
            return SubscribeNode(new OpcSubscribeNode(nodeId));
        }


        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(string nodeId) {
            // The string is passed on unchanged, null included; this method performs no check of
            // its own. Any rejection of a null or unusable string happens after forwarding, during
            // the SubscribeNode(OpcSubscribeNode) path.
            return SubscribeNode(new OpcSubscribeNode(nodeId));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(byte[] nodeId, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(Guid nodeId, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(int nodeId, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(uint nodeId, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(string nodeId, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(byte[] nodeId, int namespaceIndex) {
            // The namespace index is taken as int and forwarded as is; the range it must fall in
            // is not checked here. Across all overloads the arguments reach the constructor in
            // declaration order: identifier, namespace index, attribute, filter. New forms should
            // keep that order so the constructor calls stay aligned.
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(Guid nodeId, int namespaceIndex) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
        }


        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(int nodeId, int namespaceIndex) {
            // Both parameters are int, so swapping the identifier and the namespace index still
            // compiles and silently subscribes to a different node. Keep the identifier first in
            // every caller and in any new forwarding code. The uint form below is not protected
            // either, since an int namespace index converts to uint only as a constant.
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(uint nodeId, int namespaceIndex) {
            // The identifier is uint and the namespace index is int. A negative namespace index is
            // still accepted by this signature and forwarded unchanged.
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(string nodeId, int namespaceIndex) {
            // Same shape as the int form above. Because the identifier here is a string, swapping
            // it with the integer namespace index does not compile.
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(byte[] nodeId, int namespaceIndex, OpcAttribute attribute) {
            // The attribute follows the namespace index, matching the constructor argument order
            // used by every three-argument form in this class.
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(Guid nodeId, int namespaceIndex, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(int nodeId, int namespaceIndex, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(uint nodeId, int namespaceIndex, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(string nodeId, int namespaceIndex, OpcAttribute attribute) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(byte[] nodeId, OpcMonitoringFilter filter) {
            // These forms accept an OpcMonitoringFilter. The SubscribeDataChange forms further
            // down take OpcDataChangeFilter instead, so a filter object that suits one family may
            // not be accepted by the other.
            return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(Guid nodeId, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(int nodeId, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(uint nodeId, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(string nodeId, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(byte[] nodeId, int namespaceIndex, OpcMonitoringFilter filter) {
            // The namespace index comes before the filter, just as it comes before the attribute
            // elsewhere. The constructor receives the three values in that order.
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(Guid nodeId, int namespaceIndex, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(int nodeId, int namespaceIndex, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(uint nodeId, int namespaceIndex, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(string nodeId, int namespaceIndex, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(byte[] nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
            // The attribute precedes the filter, matching the four-argument form that adds a
            // namespace index in front of both.
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(Guid nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(int nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(uint nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(string nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
            // This is the widest raw-identifier form: every optional value is supplied and
            // forwarded in declaration order.
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
            return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(OpcNodeId nodeId) {
            // The OpcNodeId forms have no namespace-index parameter, because the namespace is
            // carried by the OpcNodeId itself. The namespaceIndex documentation on the other
            // overloads therefore only concerns raw identifiers.
            return SubscribeNode(new OpcSubscribeNode(nodeId));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(OpcNodeId nodeId, OpcAttribute attribute) {
            // Same as the raw-identifier forms with an attribute, except that the namespace is
            // taken from the OpcNodeId.
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(OpcNodeId nodeId, OpcMonitoringFilter filter) {
            // Forwards the filter with the OpcNodeId. The attribute is whatever the
            // OpcSubscribeNode constructor chooses when none is given.
            return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(OpcNodeId nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
            // The widest OpcNodeId form here; the attribute precedes the filter, as in every other
            // overload.
            return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
        }

        /// <summary>
        /// Creates a new subscription for a node with the specified command.
        /// </summary>
        /// <param name="command">The command that describes the target node to subscribe for.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeNode(OpcSubscribeNode command) {
            // The null check must come before the command is wrapped. Once wrapped, a null command
            // would sit inside a non-null array, so the guard in SubscribeNodes would no longer
            // see a null argument. Any error raised later would also not name the "command"
            // parameter. The last guard argument here is false, while SubscribeNodes passes true;
            // keep each as it stands when moving checks between the two methods.
            ArgumentGuard.ThrowIfNull(command, nameof(command), false);
            // The one-element array binds to the params overload of SubscribeNodes, which forwards
            // to the IEnumerable overload. A single command therefore passes the same disposal,
            // connection and license checks as a batch. Every call through here yields its own
            // subscription with exactly one monitored item.
            return SubscribeNodes(new[] { command });
        }

        /// <summary>
        /// Creates a new subscription for multiple nodes with specified commands.
        /// </summary>
        /// <param name="commands">The collection of commands that describe the target nodes to subscribe for.</param>
        /// <returns>The subscription of the nodes.</returns>
        public OpcSubscription SubscribeNodes(IEnumerable<OpcSubscribeNode> commands) {
            // A null sequence stops here, before the client state is examined. This is the single
            // entry point that all overloads in this class reach in the end, directly or through
            // SubscribeNode(OpcSubscribeNode). A check placed here applies to every way of
            // subscribing.
            ArgumentGuard.ThrowIfNull(commands, nameof(commands), true);

            // The state checks follow the argument check, so a null argument is reported as such
            // even on a client that is disposed or not connected. Disposal is checked before
            // connection state, and both come before the license check. If any of them throws, no
            // command has been converted and no subscription has been requested.
            DenyIfIsDisposed();
            DenyIfNotConnected();

            // The license is checked on every subscribe call, single or batch. It runs after the
            // client state checks and before any command is turned into a monitored item. A
            // license failure therefore leaves no partial work behind.
            CheckLicense();

            // Every monitored item is built into this list before anything is handed on. If
            // ToMonitoredItem throws for any command, CreateSubscription is never reached. This
            // method therefore never creates a subscription that holds only some of the requested
            // items; the caller gets the exception and nothing else.
            var monitoredItems = new List<OpcMonitoredItem>();

            // The commands are enumerated once, in the caller's order, and each yields exactly one
            // monitored item. The list order therefore matches the input sequence. Duplicates are
            // not merged: two commands for the same node and attribute become two separate
            // entries. A lazily produced sequence is only run at this point, after all the checks
            // above.
            foreach (OpcSubscribeNode command in commands) {
                // Each command converts itself and is given this client. Conversion can only
                // happen after the disposal, connection and license checks have run. Any exception
                // from the conversion propagates straight to the caller and ends the loop early.
                monitoredItems.Add(command.CreateMonitoredItem(this));
            }

            // All commands given in one call end up in a single CreateSubscription call. Each
            // SubscribeNode or SubscribeDataChange call reaches its own CreateSubscription.
            // Subscribing to the same node through two separate calls therefore creates two
            // subscriptions. Passing both commands to one SubscribeNodes call puts them in one.
            return CreateSubscription(monitoredItems);
        }

        /// <summary>
        /// Creates a new subscription for multiple nodes with specified commands.
        /// </summary>
        /// <param name="commands">The collection of commands that describe the target nodes to subscribe for.</param>
        /// <returns>The subscription of the nodes.</returns>
        public OpcSubscription SubscribeNodes(params OpcSubscribeNode[] commands) {
            // The cast is required. Without it, an OpcSubscribeNode[] argument binds to this
            // params overload again, because an identity conversion beats the conversion to
            // IEnumerable. The method would then call itself until the stack overflows. A call
            // with no arguments arrives here as an empty array, not as null. An explicit null
            // array passes through the cast as null and is rejected by the guard in the
            // IEnumerable overload under the name "commands".
            return SubscribeNodes((IEnumerable<OpcSubscribeNode>)commands);
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcDataChangeReceivedEventHandler received) {
            // Each SubscribeDataChange form passes an OpcSubscribeDataChange where an
            // OpcSubscribeNode is expected. The handler travels inside that command and goes
            // through the same null, disposal, connection and license checks as a plain
            // SubscribeNode call. The handler itself is not checked here; it is forwarded as
            // given, null included.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, OpcDataChangeReceivedEventHandler received) {
            // The string identifier and the handler are both forwarded unchanged. Neither is
            // checked before the command is built.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            // The attribute sits between the identifier and the handler. The handler is always the
            // last argument in every data-change form, and the constructor receives it last as
            // well.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcDataChangeReceivedEventHandler received) {
            // The namespace index precedes the handler and is forwarded as an int without any
            // range check.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcDataChangeReceivedEventHandler received) {
            // Both the identifier and the namespace index are int here as well, so swapping them
            // still compiles and silently targets another node. Keep the identifier first.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
        }

        /// <summary>
        /// Creates a new subscription for a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            // The order is identifier, namespace index, attribute, handler, matching the argument
            // order of the constructor.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            // Filter and trigger forms come in pairs. Each pair forwards only its own extra
            // argument to the matching OpcSubscribeDataChange constructor, never both. A caller
            // picks one or the other for a single call.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            // The trigger form of the pair above. Only the trigger is forwarded, and no filter
            // object is created here.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            // Every argument is forwarded in declaration order. The int identifier and int
            // namespace index can again be swapped without a compile error.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            // The attribute comes before the filter, and the filter comes before the handler, as
            // in all data-change forms.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            // The widest raw-identifier data-change form. Its five values reach the constructor in
            // declaration order, with the handler last.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            // The same as the form above, but with a trigger in place of the filter; the argument
            // order is otherwise unchanged.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for an attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="namespaceIndex">The index of the namespace to use for the node id if node id is NOT an OpcNodeId.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the Value attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcDataChangeReceivedEventHandler received) {
            // The namespace comes from the OpcNodeId, so the only other value forwarded here is
            // the handler.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            // Forwards an OpcDataChangeFilter with the OpcNodeId. The attribute is left to the
            // constructor's choice when none is given.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="trigger">The data change trigger used for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            // The trigger counterpart of the filter form above for an OpcNodeId. Only the trigger
            // is forwarded.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// Creates a new subscription for the attribute of a node and attaches the data-change-event-handler to it.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to subscribe for.</param>
        /// <param name="attribute">The type of the attribute to subscribe for.</param>
        /// <param name="filter">The used monitoring filter for the node.</param>
        /// <param name="received">The handler for the data-change events.</param>
        /// <returns>The subscription of the node.</returns>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            // The widest OpcNodeId data-change form: the attribute, filter and handler are
            // forwarded in declaration order.
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }
    }
}
