/*
 * Computes OPC UA operation limits from a fixed table of minimum, maximum and target values. Each
 * target is scaled by a factor derived from memory and processor count, then capped by how many
 * nodes fit into half the maximum message size. When enabled and configured, it hooks read
 * callbacks onto the server's twelve operation-limit variables, so each read recomputes the value.
 * When disabled, it removes the hooks and writes 0. IsEnabled changes made before Configure are
 * only recorded, and Configure applies them.
 */
using System;
using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    internal class OpcOperationLimiter
    {
        /// <summary>
        /// For each operation-limit variable, holds the lower bound, the upper bound and the target
        /// that the hardware factor scales; node ids missing from this table yield 0.
        /// </summary>
        private static readonly NodeIdDictionary<(int min, int max, int target)> limits;
        /// <summary>
        /// Score of the baseline machine, formed the same way as the current score in
        /// HardwareFactor: sqrt(8 * 6) ≈ 6.93. A machine reporting 8 GiB and 8 processors (round(8
        /// * 0.7) = 6 cores) therefore gets a factor of exactly 1.
        /// </summary>
        private static readonly Double referenceHardwareScore;
        /// <summary>
        /// Upper clamp for the hardware factor, so a large machine can at most triple a target
        /// before the table maximum applies.
        /// </summary>
        private const Double MaxHardwareFactor = 3;

        private readonly OpcServer server;

        /// <summary>
        /// Set by Configure; until then IsEnabled only records the requested state and leaves the
        /// server's variables alone.
        /// </summary>
        private Boolean isConfigured;
        private Boolean isEnabled;

        static OpcOperationLimiter()
        {
            referenceHardwareScore = System.Math.Sqrt(8 * System.Math.Max(1, (Int32)System.Math.Round(5.6)));
            limits = new NodeIdDictionary<(Int32 min, Int32 max, Int32 target)>() {
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRead,                     (100, 10000, 5000)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerWrite,                    (100, 10000, 5000)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse,                   (100, 10000, 5000)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerTranslateBrowsePathsToNodeIds, (100, 10000, 5000)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRegisterNodes,            (100, 10000, 10000)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxMonitoredItemsPerCall,            (100, 10000, 10000)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryReadData,          (100, 5000,  1000)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryUpdateData,        (100, 5000,  1000)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryReadEvents,        (100, 2000,  500)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryUpdateEvents,      (100, 2000,  500)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerMethodCall,               (100, 1000,  500)},
                {VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerNodeManagement,           (100, 1000,  500)},
            };
        }

        public OpcOperationLimiter(OpcServer server)
        {
            Guard.NotNull(server, nameof(server));

            this.server = server;
        }

        public Boolean IsEnabled
        {
            get => this.isEnabled;
            // A change reaches the server's variables only once Configure has run; assigning the
            // current value again does nothing.
            set
            {
                if (this.isEnabled != value)
                {
                    if (this.isConfigured)
                    {
                        if (value) this.Activate();
                        else this.Deactivate();
                    }

                    this.isEnabled = value;
                }
            }
        }

        /// <summary>
        /// Bytes assumed per node when sizing a request against the message size; null means 350,
        /// and values below 64 are raised to 64.
        /// </summary>
        public Int32? EstimatedBytesPerNode { get; set; }

        /// <summary>
        /// Null uses 8 GiB.
        /// </summary>
        public Int64? TotalAvailableMemoryBytes { get; set; }

        /// <summary>
        /// Null uses Environment.ProcessorCount; only 70 percent of the count, rounded and at least
        /// 1, enters the score.
        /// </summary>
        public Int32? TotalLogicalProcessorCores { get; set; }

        private Int64 EffectiveAvailableMemoryBytes => this.TotalAvailableMemoryBytes ?? (8L * 1024 * 1024 * 1024);
        private Int32 EffectiveLogicalProcessorCores => System.Math.Max(1, (Int32)System.Math.Round((this.TotalLogicalProcessorCores ?? System.Environment.ProcessorCount) * 0.7));

        /// <summary>
        /// Takes the square root of whole gigabytes (at least 1) times effective cores, divides it
        /// by the reference score and clamps the result to [0.1, 3]. Example: 16 GiB and 16
        /// processors give round(11.2) = 11 cores, sqrt(176) ≈ 13.27 and a factor of about 1.92.
        /// </summary>
        private Double HardwareFactor {
            get
            {
                var memoryGigabytes = this.EffectiveAvailableMemoryBytes / 1024.0 / 1024.0 / 1024.0;
                var effectiveLogicalProcessorCores = this.EffectiveLogicalProcessorCores;
                var currentHardwareScore = System.Math.Sqrt(System.Math.Max(1, (Int32)System.Math.Round(memoryGigabytes)) * effectiveLogicalProcessorCores);
                var factor = currentHardwareScore / referenceHardwareScore;
                return Clamp(factor, 0.1, MaxHardwareFactor);
            }
        }

        private Int32 MaxMessageSize => this.server.Configuration.TransportQuotas.MaxMessageSize;

        /// <summary>
        /// Counts how many nodes fit into half of the transport's maximum message size; a size of 0
        /// or less imposes no cap. Example: 4,194,304 bytes gives 2,097,152 / 350 = 5991 nodes. The
        /// result is at least 1.
        /// </summary>
        private Int32 MessageBasedNodeLimit {
            get
            {
                var maxMessageSize = this.MaxMessageSize;
                if (maxMessageSize <= 0) return Int32.MaxValue;

                var effectiveMessageBudget = 0.5 * maxMessageSize;
                var estimatedBytesPerNode = System.Math.Max(64, this.EstimatedBytesPerNode ?? 350);

                var messageBasedNodeLimit = (Int32)System.Math.Floor(effectiveMessageBudget / estimatedBytesPerNode);
                return System.Math.Max(1, messageBasedNodeLimit);
            }
        }

        private static Double Clamp(Double value, Double min, Double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        private static Int32 Clamp(Int32 value, Int32 min, Int32 max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Math.Round uses banker's rounding by default, so 250 becomes 200 and 350 becomes 400;
        /// results below 100, such as from 49, are raised to 100.
        /// </summary>
        private static Int32 RoundToHundred(Int32 value)
        {
            return System.Math.Max(100, (Int32)System.Math.Round(value / 100.0) * 100);
        }

        /// <summary>
        /// Recomputed on every call, so changes to the sizing properties or to the message size
        /// show up at the next read.
        /// </summary>
        public UInt32 GetOperationLimit(NodeId operationLimitNodeId)
        {
            if (limits.TryGetValue(operationLimitNodeId, out (Int32 min, Int32 max, Int32 target) limit)) {
                return (UInt32)this.CalculateLimit(limit.min, limit.max, limit.target);
            }

            return 0;
        }

        /// <summary>
        /// Needs the server instance and its server object to exist, since both Activate and
        /// Deactivate reach into them. isConfigured is set afterwards so that later IsEnabled
        /// changes act at once.
        /// </summary>
        internal void Configure()
        {
            if (this.isEnabled)
            {
                this.Activate();
            }
            else
            {
                this.Deactivate();
            }
            this.isConfigured = true;
        }

        /// <summary>
        /// Replaces each variable's stored value with a callback, so clients reading any of the
        /// twelve limits get a freshly calculated number.
        /// </summary>
        private void Activate()
        {
            var operationLimits = this.server.Instance.InternalData.ServerObject.ServerCapabilities.OperationLimits;

            operationLimits.MaxMonitoredItemsPerCall.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerBrowse.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerHistoryReadData.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerHistoryReadEvents.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerHistoryUpdateData.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerHistoryUpdateEvents.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerMethodCall.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerNodeManagement.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerRead.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerRegisterNodes.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerTranslateBrowsePathsToNodeIds.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
            operationLimits.MaxNodesPerWrite.OnSimpleReadValue = new NodeValueSimpleEventHandler(this.HandleSimpleReadValue);
        }

        /// <summary>
        /// Example for MaxNodesPerRead (100, 10000, 5000) with factor 1.92 and a 5991-node message
        /// cap: round(5000 * 1.92) = 9600, capped to 5991, within bounds, rounded to 6000. The
        /// final clamp keeps the rounding from leaving the bounds.
        /// </summary>
        private Int32 CalculateLimit(Int32 min, Int32 max, Int32 target)
        {
            var uncappedLimit = (Int32)System.Math.Round(target * this.HardwareFactor);
            var cappedLimit = System.Math.Min(uncappedLimit, this.MessageBasedNodeLimit);
            var clampedLimit = Clamp(cappedLimit, min, max);
            var roundedLimit = RoundToHundred(clampedLimit);
            return Clamp(roundedLimit, min, max);
        }

        /// <summary>
        /// Clears each callback before writing 0, the OPC UA value for no limit, so reads return a
        /// stored 0 instead of a calculated value.
        /// </summary>
        private void Deactivate()
        {
            var operationLimits = this.server.Instance.InternalData.ServerObject.ServerCapabilities.OperationLimits;

            operationLimits.MaxMonitoredItemsPerCall.OnSimpleReadValue = null;
            operationLimits.MaxMonitoredItemsPerCall.Value = 0;
            operationLimits.MaxNodesPerBrowse.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerBrowse.Value = 0;
            operationLimits.MaxNodesPerHistoryReadData.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerHistoryReadData.Value = 0;
            operationLimits.MaxNodesPerHistoryReadEvents.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerHistoryReadEvents.Value = 0;
            operationLimits.MaxNodesPerHistoryUpdateData.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerHistoryUpdateData.Value = 0;
            operationLimits.MaxNodesPerHistoryUpdateEvents.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerHistoryUpdateEvents.Value = 0;
            operationLimits.MaxNodesPerMethodCall.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerMethodCall.Value = 0;
            operationLimits.MaxNodesPerNodeManagement.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerNodeManagement.Value = 0;
            operationLimits.MaxNodesPerRead.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerRead.Value = 0;
            operationLimits.MaxNodesPerRegisterNodes.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerRegisterNodes.Value = 0;
            operationLimits.MaxNodesPerTranslateBrowsePathsToNodeIds.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerTranslateBrowsePathsToNodeIds.Value = 0;
            operationLimits.MaxNodesPerWrite.OnSimpleReadValue = null;
            operationLimits.MaxNodesPerWrite.Value = 0;
        }

        /// <summary>
        /// The read node's NodeId selects the table entry, and context is not used; the result is
        /// always Good.
        /// </summary>
        private ServiceResult HandleSimpleReadValue(ISystemContext context, NodeState node, ref Object value)
        {
            value = this.GetOperationLimit(node.NodeId);
            return ServiceResult.Good;
        }

    }
}
