/*
 * Exposes the server's operation limits through the SDK's IOperationLimitsProvider by wrapping an
 * OpcOperationLimiter built for the same server. AutoDetermineLimits switches the limiter on and
 * off, and Configure forwards to it.
 */
using System;
using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    public class OpcOperationLimits : Opc.Ua.Server.IOperationLimitsProvider
    {
        private readonly OpcServer owner;
        private readonly OpcOperationLimiter limiter;

        internal OpcOperationLimits(OpcServer owner)
        {
            Guard.NotNull(owner, nameof(owner));

            this.owner = owner;
            this.limiter = new OpcOperationLimiter(owner);
        }

        public Boolean AutoDetermineLimits {
            get => this.limiter.IsEnabled;
            set => this.limiter.IsEnabled = value;
        }

        internal OpcOperationLimiter Limiter => this.limiter;

        /// <summary>
        /// Returns 0 while auto-determination is off, otherwise the limiter's calculated value.
        /// </summary>
        UInt32 Opc.Ua.Server.IOperationLimitsProvider.GetOperationLimit(NodeId operationLimitNodeId)
        {
            if (this.AutoDetermineLimits) {
                return this.limiter.GetOperationLimit(operationLimitNodeId);
            }

            return 0;
        }

        internal void Configure()
        {
            this.limiter.Configure();
        }

    }
}
