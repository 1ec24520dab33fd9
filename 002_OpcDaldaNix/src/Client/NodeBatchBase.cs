/*
 * Maps the request partitioner's three node-limit properties onto abstract methods that the
 * client's batches implement. The server's limit comes from GetServerMaxNodes, and the node id
 * that names that limit comes from GetMaxNodesLimitNodeId. The limit in use is read through
 * GetMaxNodes and written through SetMaxNodes. The overrides are sealed, so derived batches can
 * change this behaviour only through those methods.
 */
using System.Collections.Generic;

using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The <see cref="OpcRequestPartitioner{TCommand, TService, TRequest, TResponse}"/> under the
    /// member names the client's batches use.
    /// </summary>
    internal abstract class NodeBatchBase<TNode, TService, TRequest, TResponse>
        : OpcRequestPartitioner<TNode, TService, TRequest, TResponse>
        where TNode : class
        where TService : IOpcService<TResponse, TRequest>
        where TRequest : IOpcServiceRequest
        where TResponse : IOpcServiceResponse
    {
        #region Protected Constructors

        protected NodeBatchBase(TService service, IEnumerable<TNode> nodes)
            : base(service, nodes)
        {
        }

        #endregion

        #region Public Properties

        public sealed override uint? NodesPerRequest => this.GetServerMaxNodes();

        public sealed override OpcNodeId NodesPerRequestId => this.GetMaxNodesLimitNodeId();

        public sealed override uint? UsedNodesPerRequest
        {
            get => this.GetMaxNodes();
            // The setter is protected, so only the partitioner and derived batches can change the
            // limit in use. The value is passed unchanged to SetMaxNodes.
            protected set => this.SetMaxNodes(value);
        }

        #endregion

        #region Public Methods

        public abstract uint? GetServerMaxNodes();

        public abstract OpcNodeId GetMaxNodesLimitNodeId();

        public abstract uint? GetMaxNodes();

        #endregion

        #region Protected Methods

        protected abstract void SetMaxNodes(uint? value);

        #endregion
    }
}
