/*
 * Splits a batch of commands into chunks so that no single service request carries more nodes than
 * the server allows. The per-request limit comes from a cached value or is read once from the
 * server through an OpcClient, then it is capped by NodesPerRequest and cached back. Execute is a
 * lazy iterator. It builds one request per chunk with the subclass's CreateRequest and yields each
 * response in order. Nothing is queried or sent until the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    internal abstract class OpcRequestPartitioner<TCommand, TService, TRequest, TResponse>
        : IDisposable
        where TCommand : class
        where TService : IOpcService<TResponse, TRequest>
        where TRequest : IOpcServiceRequest
        where TResponse : IOpcServiceResponse
    {
        /// <summary>
        /// Copied to an array in the constructor, so later changes to the caller's sequence do not
        /// change which commands are sent.
        /// </summary>
        private readonly TCommand[] commands;
        private readonly TService service;

        public abstract uint? NodesPerRequest { get; }
        public abstract OpcNodeId NodesPerRequestId { get; }
        public abstract uint? UsedNodesPerRequest { get; protected set; }

        protected abstract TRequest CreateRequest(IEnumerable<TCommand> commands);

        protected OpcRequestPartitioner(TService service, IEnumerable<TCommand> commands)
        {
            Assert.NotNull(service, nameof(service), false);
            Assert.NotNull(commands, nameof(commands), false);

            this.service = service;
            this.commands = commands.ToArray();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Because of yield, the limit lookup and every service call run only during enumeration,
        /// and again on each new enumeration.
        /// </summary>
        public IEnumerable<TResponse> Execute()
        {
            var nodesPerRequest = QueryNodesPerRequest();
            var numberOfRequests = 1L;

            // A limit of zero means no chunking. Otherwise this is a ceiling division: 2500
            // commands with a limit of 1000 gives (2500 + 999) / 1000 = 3 requests.
            if (nodesPerRequest != 0u)
            {
                numberOfRequests = ((long)commands.Length + nodesPerRequest - 1) / nodesPerRequest;
            }

            // An empty command array with a cached nonzero limit gives zero requests, so it skips
            // this branch and the loop, and nothing is yielded.
            if (nodesPerRequest == 0u || numberOfRequests == 1)
            {
                var request = CreateRequest(commands);

                yield return service.Invoke(request);

                yield break;
            }

            for (var i = 0L; i < numberOfRequests; i++)
            {
                // The last chunk takes whatever remains. In the 2500/1000 example the lengths are
                // 1000, 1000 and 500.
                var length = Math.Min(commands.Length - (i * nodesPerRequest), nodesPerRequest);
                var subset = new TCommand[length];

                Array.Copy(commands, i * nodesPerRequest, subset, 0, length);

                var request = CreateRequest(subset);

                yield return service.Invoke(request);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Returns the cached limit if there is one. A single command never triggers a query. A
        /// service that is not an OpcClient gets zero, which means one unsplit request.
        /// </summary>
        private uint QueryNodesPerRequest()
        {
            var nodesPerRequest = UsedNodesPerRequest.GetValueOrDefault();

            if (nodesPerRequest == 0u && commands.Length > 1)
            {
                if (service is OpcClient client)
                {
                    nodesPerRequest = client
                        .ReadNode(NodesPerRequestId)
                        .As<uint>(0u);

                    if (nodesPerRequest == 0u)
                    {
                        // A server that reports zero or an unreadable value falls back to 1000
                        // nodes.
                        nodesPerRequest = 1000;
                    }

                    if (NodesPerRequest.HasValue)
                    {
                        // Limit execution requests to the given node limit 
                        // per request.
                        nodesPerRequest = Math.Min(nodesPerRequest, NodesPerRequest.Value);
                    }

                    // Caching means later Execute calls on this instance skip the server read.
                    UsedNodesPerRequest = nodesPerRequest;
                }
            }

            return nodesPerRequest;
        }
    }
}
