/*
 * Splits a list of commands into batches no larger than a per-request node limit and sends each
 * batch as its own request through a service, yielding one response per batch. The constructor
 * fixes the command set as an array. Execute first asks QueryNodesPerRequest for the batch size.
 * That method reuses a cached UsedNodesPerRequest or, for an OpcClient service with more than one
 * command, reads the limit from the server node named by NodesPerRequestId, falls back to 1000 and
 * caps it with NodesPerRequest. Subclasses supply these node values and build each request in
 * CreateRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    internal abstract class OpcRequestPartitioner<TCommand, TService, TRequest, TResponse> : IDisposable
        where TCommand : class
        where TService : IOpcService<TResponse, TRequest>
        where TRequest : IOpcServiceRequest
        where TResponse : IOpcServiceResponse
    {
        #region Private Fields

        private readonly TCommand[] commands;

        private readonly TService service;

        #endregion

        #region Protected Constructors

        protected OpcRequestPartitioner(TService service, IEnumerable<TCommand> commands)
        {
            Contract.Requires(
                service != null,
                nameof(service));
            Contract.Requires(
                commands != null,
                nameof(commands));

            this.service = service;
            // Copying to an array fixes the command set at construction and lets Execute slice it
            // by position with Array.Copy.
            this.commands = commands.ToArray();
        }

        #endregion

        #region Public Properties

        public abstract uint? NodesPerRequest { get; }

        public abstract OpcNodeId NodesPerRequestId { get; }

        public abstract uint? UsedNodesPerRequest { get; protected set; }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Runs as an iterator, so nothing is queried or sent until the caller enumerates, and each
        /// later batch is sent only when its response is requested.
        /// </summary>
        public IEnumerable<TResponse> Execute()
        {
            long partitionCount = 1;

            uint nodesPerRequest = QueryNodesPerRequest();

            if (nodesPerRequest != 0)
            {
                // Ceiling division: 2500 commands with a limit of 1000 gives (2500 + 1000 - 1) /
                // 1000 = 3 partitions.
                partitionCount = ((commands.LongLength + nodesPerRequest) - 1) / nodesPerRequest;
            }

            // A limit of 0 means no limit was found or there was at most one command, so every
            // command goes into a single request.
            if (nodesPerRequest == 0 || partitionCount == 1)
            {
                var request = CreateRequest(commands);

                yield return service.Invoke(request);

                yield break;
            }

            for (long partition = 0; partition < partitionCount; partition++)
            {
                // The last partition takes only the remainder: with 2500 commands and a limit of
                // 1000, partition 2 gets min(2500 - 2000, 1000) = 500.
                var partitionCommands = new TCommand[Math.Min(commands.LongLength - (partition * nodesPerRequest), nodesPerRequest)];

                Array.Copy(commands, (partition * nodesPerRequest), partitionCommands, 0, partitionCommands.Length);

                var partitionRequest = CreateRequest(partitionCommands);

                yield return service.Invoke(partitionRequest);
            }
        }

        #endregion

        #region Protected Methods

        protected abstract TRequest CreateRequest(IEnumerable<TCommand> commands);

        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

        #region Private Methods

        private uint QueryNodesPerRequest()
        {
            // A limit cached by an earlier call is reused, so the server node is read only once
            // per partitioner.
            uint nodesPerRequest = UsedNodesPerRequest ?? 0;
            
            // With zero or one command there is nothing to split, so the server read is skipped
            // and 0 is returned.
            if (nodesPerRequest == 0 &&
                commands.Length > (1))
            {
                if (service is OpcClient client)
                {
                    nodesPerRequest = client
                        .ReadNode(NodesPerRequestId)
                        .As<uint>(0u);

                    if (nodesPerRequest == 0)
                    {
                        // A server value of 0 falls back to a limit of 1000.
                        nodesPerRequest = 1000U;
                    }

                    if (NodesPerRequest != null)
                    {
                        nodesPerRequest = Math.Min(
                            nodesPerRequest,
                            NodesPerRequest.Value
                        );
                    }

                    // The limit is cached only for an OpcClient service, while other services keep
                    // getting 0 and send all commands in one request.
                    UsedNodesPerRequest = nodesPerRequest;
                }
            }

            return nodesPerRequest;
        }

        #endregion
    }
}
