using System.Net;

using Opc.Ua;
using Opc.Ua.Server;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// A session manager whose sessions can be judged: the owner's RequestJudgement handlers
    /// decide whether an impeached request is dismissed.
    /// </summary>
    internal class SessionJudgeManager : SessionManager
    {
        private readonly OpcServer owner;

        public SessionJudgeManager(OpcServer owner)
            : base(owner.Instance.InternalData, owner.Instance.InternalConfiguration)
        {
            this.owner = owner;
        }

        public OpcServer Owner => this.owner;

        /// <summary>
        /// Returns the policy that tells whether a request must be dismissed.
        /// </summary>
        internal SessionTimeoutPolicy GetSessionTimeoutPolicy()
        {
            return new SessionTimeoutPolicy(this.owner);
        }

        internal sealed class SessionTimeoutPolicy
        {
            private readonly OpcServer owner;

            public SessionTimeoutPolicy(OpcServer owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Returns true when the request must be dismissed.
            /// </summary>
            public bool Validate(OpcServiceRequest request, OpcRequestImpeachment impeachment, OpcResult result)
            {
                return this.owner.JudgeRequest(request, impeachment, result);
            }
        }

        /// <summary>
        /// An operation context that knows the socket end points of the request.
        /// </summary>
        internal class SocketEndpointSource : OperationContext
        {
            private readonly EndPoint localEndpoint;
            private readonly EndPoint remoteEndpoint;

            public SocketEndpointSource(RequestHeader requestHeader, RequestType requestType, Session session, EndPoint localEndpoint, EndPoint remoteEndpoint)
                : base(requestHeader, requestType, session)
            {
                this.localEndpoint = localEndpoint;
                this.remoteEndpoint = remoteEndpoint;
            }

            /// <summary>
            /// Returns the local end point.
            /// </summary>
            public EndPoint a() => this.localEndpoint;

            /// <summary>
            /// Returns the remote end point.
            /// </summary>
            public EndPoint b() => this.remoteEndpoint;
        }
    }
}
