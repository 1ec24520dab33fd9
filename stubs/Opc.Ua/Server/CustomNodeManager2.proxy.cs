// Stand-in of the OPC UA stack, written from this project's callers (the node manager proxy of an
// OpcNodeManager): node validation and replacement, handles, the nodes monitored for data changes,
// and the history continuation points a session keeps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    public partial class CustomNodeManager2
    {
        #region Nodes
        /// <summary>Whether the node is one of the manager's nodes.</summary>
        protected bool HasPredefinedNode(NodeState node)
        {
            if (node == null || NodeId.IsNull(node.NodeId)) {
                return false;
            }
            lock (lockObject) {
                return predefinedNodes.ContainsKey(node.NodeId);
            }
        }

        /// <summary>Replaces the node of the same id (if any) by the node.</summary>
        protected void ReplacePredefinedNode(ISystemContext context, NodeState node)
        {
            var existing = Find(node.NodeId);
            if (existing != null && !ReferenceEquals(existing, node)) {
                RemovePredefinedNode(context, existing, new List<LocalReference>());
            }
            AddPredefinedNode(context, node);
        }

        /// <summary>The node with the id from whichever manager of the server owns it, or null.</summary>
        protected NodeState GetNodeInServer(NodeId nodeId)
        {
            var node = Find(nodeId);
            if (node == null && Server.NodeManager != null) {
                INodeManager manager;
                node = (Server.NodeManager.GetManagerHandle(nodeId, out manager) as NodeHandle)?.Node;
            }
            return node;
        }

        /// <summary>The node of the manager with the id (the lookup a handle uses).</summary>
        protected NodeState GetNode(NodeId nodeId)
        {
            return Find(nodeId);
        }

        /// <summary>Puts the node under the id (the update a handle uses).</summary>
        protected void SetNode(NodeId nodeId, NodeState node)
        {
            lock (lockObject) {
                predefinedNodes[nodeId] = node;
            }
        }

        /// <summary>Returns the node of the handle once it is known to exist, else null.</summary>
        protected NodeState ValidateNode(ServerSystemContext context, NodeHandle handle, IDictionary<NodeId, NodeState> cache)
        {
            if (handle == null) {
                return null;
            }
            if (!handle.Validated) {
                var node = handle.Node ?? Find(handle.NodeId);
                if (node == null) {
                    return null;
                }
                handle.Node = node;
                handle.Validated = true;
                if (cache != null && !NodeId.IsNull(handle.NodeId)) {
                    cache[handle.NodeId] = node;
                }
            }
            return handle.Node;
        }
        #endregion

        #region Monitored nodes
        /// <summary>The nodes that have monitored items, by node id.</summary>
        protected Dictionary<NodeId, MonitoredNode2> MonitoredNodes
        {
            get {
                var result = new Dictionary<NodeId, MonitoredNode2>();
                lock (lockObject) {
                    foreach (var entry in monitoredNodes) {
                        if (!NodeId.IsNull(entry.Key.NodeId)) {
                            result[entry.Key.NodeId] = new MonitoredNode2(entry.Key, entry.Value.Where(item => !item.IsEventItem).ToList());
                        }
                    }
                }
                return result;
            }
        }
        #endregion
    }

    /// <summary>A node with the items that monitor its data.</summary>
    public partial class MonitoredNode2
    {
        public MonitoredNode2(NodeState node, List<MonitoredItem> dataChangeMonitoredItems)
        {
            Node = node;
            DataChangeMonitoredItems = dataChangeMonitoredItems;
        }

        public NodeState Node { get; private set; }
        public List<MonitoredItem> DataChangeMonitoredItems { get; private set; }
    }

    public partial class NodeHandle
    {
        /// <summary>A handle whose node can be looked up and set again through the manager.</summary>
        public NodeHandle(NodeId nodeId, NodeState node, Func<NodeId, NodeState> getNode, Action<NodeId, NodeState> setNode)
            : this(nodeId, node)
        {
            GetNodeCallback = getNode;
            SetNodeCallback = setNode;
        }

        internal Func<NodeId, NodeState> GetNodeCallback { get; private set; }
        internal Action<NodeId, NodeState> SetNodeCallback { get; private set; }
    }

    public partial class MasterNodeManager
    {
        /// <summary>Deletes the references from the node (and their reverse from the targets).</summary>
        public void DeleteReferences(NodeId targetId, IList<IReference> references)
        {
            DeleteReferences(targetId, references, true);
        }
    }

    public partial class MonitoredItem
    {
        private bool semanticsChanged;

        /// <summary>Marks that the semantics of the monitored value changed (reported with the next value).</summary>
        public void SetSemanticsChanged()
        {
            lock (syncRoot) {
                semanticsChanged = true;
            }
        }

        /// <summary>Queues the value; with ignoreFilters even when it equals the last one.</summary>
        public void QueueValue(DataValue value, ServiceResult error, bool ignoreFilters)
        {
            if (ignoreFilters) {
                lock (syncRoot) {
                    lastValue = null;
                }
            }
            QueueValue(value, error);
        }
    }

    public partial class Session
    {
        private readonly Dictionary<Guid, object> historyContinuationPoints = new Dictionary<Guid, object>();

        /// <summary>Keeps the state of a history read that goes on in a later call.</summary>
        public void SaveHistoryContinuationPoint(Guid id, object continuationPoint)
        {
            lock (historyContinuationPoints) {
                historyContinuationPoints[id] = continuationPoint;
            }
        }

        /// <summary>Takes out the state kept under the continuation point, or null.</summary>
        public object RestoreHistoryContinuationPoint(byte[] continuationPoint)
        {
            if (continuationPoint == null || continuationPoint.Length != 16) {
                return null;
            }
            var id = new Guid(continuationPoint);
            lock (historyContinuationPoints) {
                object data;
                if (!historyContinuationPoints.TryGetValue(id, out data)) {
                    return null;
                }
                historyContinuationPoints.Remove(id);
                return data;
            }
        }
    }

    public partial class ServerSystemContext
    {
        /// <summary>Makes a copy bound to the operation whose node ids come from the factory.</summary>
        public ServerSystemContext Copy(OperationContext context, INodeIdFactory nodeIdFactory)
        {
            var copy = Copy(context);
            if (nodeIdFactory != null) {
                copy.NodeIdFactory = nodeIdFactory;
            }
            return copy;
        }
    }
}
