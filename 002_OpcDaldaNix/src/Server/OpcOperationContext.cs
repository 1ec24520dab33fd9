using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Net;
using Opc.Ua;
using Opc.Ua.Server;
using Opc.DaldaNix.Server;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides the runtime context for the execution of address space operations.
    /// </summary>
    /// 
    /// <remarks><para>
    /// Not all components of an address space operation are visible to systems responsible
    /// for providing the address space service itself. The information held here is critical
    /// for the access of information on remote systems.
    /// </para></remarks>
    public class OpcOperationContext : OpcContext, IOpcContainer<IOperationContext>
    {
        /// <summary>
        /// Maps each stack operation context to its wrapper without keeping the stack context
        /// alive; an entry goes away once its key is collected.
        /// </summary>
        private static readonly ConditionalWeakTable<IOperationContext, OpcOperationContext> cache = new ConditionalWeakTable<IOperationContext, OpcOperationContext>();
        /// <summary>
        /// ConditionalWeakTable is thread safe on its own, but the lookup, owner check and add have
        /// to happen as one step.
        /// </summary>
        private static readonly Object cacheLock = new object();

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IOperationContext content;

        private readonly long iClientID;
        private readonly OpcEndpointIdentity iEndpointIdentity;
        private readonly OpcStatus iLocalStatus;
        private readonly OpcLocaleCollection iLocaleStatus;
        private readonly long iRequestID;
        private readonly OpcRequestType iRequestType;
        private readonly OpcSession iSession;
        private readonly OpcSocketIdentity iSocketIdentity;

        public long ClientID => iClientID;

        IOperationContext IOpcContainer<IOperationContext>.Content => content;

        object IOpcContainer.Content => content;

        /// <summary>
        /// Gets the authentication information for a communication channel.
        /// </summary>
        /// 
        /// <remarks><para>
        /// This includes the authentication token
        /// and the user identity supplied on activation of a secure channel.
        /// </para></remarks>
        /// 
        /// <value>
        /// The authentication information for a communication channel.
        /// </value>
        public OpcEndpointIdentity Endpoint => iEndpointIdentity;

        /// <summary>
        /// Gets the deadline for the operation.
        /// </summary>
        /// 
        /// <remarks><para>
        /// Notice that the returned <see cref="DateTime"/> value is
        /// always in the UTC time zone.
        /// </para></remarks>
        /// 
        /// <value>
        /// The deadline for the operation.
        /// </value>
        public DateTime OperationDeadline => content.OperationDeadline;

        /// <summary>
        /// Gets the status of the operation.
        /// </summary>
        /// 
        /// <remarks><para>
        /// Changing the value to a status code other than
        /// <c>Good</c> causes the
        /// operation to terminate with that status code.
        /// </para></remarks>
        /// 
        /// <value>
        /// The status of an operation.
        /// </value>
        public OpcStatus OperationStatus => iLocalStatus;

        public override OpcLocaleCollection PreferredLocales => iLocaleStatus;

        public long RequestId => iRequestID;

        public OpcRequestType RequestType => iRequestType;

        public OpcSession Session => iSession;

        /// <summary>
        /// Falls back to the id of the session taken from the stack operation context when the base
        /// context has no session id.
        /// </summary>
        public override OpcNodeId SessionId => base.SessionId ?? Session?.Id;

        public OpcSocketIdentity Socket => iSocketIdentity;

        internal static OpcOperationContext GetOrCreate(IOperationContext content) {
            return OpcOperationContext.GetOrCreate(content, null);
        }

        /// <summary>
        /// An owner is attached to a cached wrapper that has none. A wrapper that already has a
        /// different owner is never changed or replaced in the cache; the caller gets a new wrapper
        /// that is not cached. A null owner never changes an existing wrapper.
        /// </summary>
        internal static OpcOperationContext GetOrCreate(IOperationContext content, IOpcApplicationInstance owner) {
            lock (cacheLock) {
                if (cache.TryGetValue(content, out var context)) {
                    IOpcApplicationInstance currentOwner = context.Owner;
                    if (!Object.ReferenceEquals(currentOwner, owner) && owner != null) {
                        if (currentOwner == null) {
                            context.SetOwner(owner);
                        } else {
                            context = new OpcOperationContext(content, owner);
                        }
                    }
                } else {
                    context = new OpcOperationContext(content, owner);
                    // Add runs only after TryGetValue has failed inside the lock, so it cannot hit
                    // a duplicate key.
                    cache.Add(content, context);
                }

                return context;
            }
        }

        #region Protected/Internal Constructors

        private protected OpcOperationContext(IOperationContext content, IOpcApplicationInstance owner)
            : base(content as ISystemContext, owner) {

            ArgumentValidator.a(content, "content");

            this.content = content;

            // Status
            OpcStatus localStatus = new OpcStatus(this.content.OperationStatus);
            localStatus.Changed += OpcOperationContext_iLocalStatus_StatusChanged;
            iLocalStatus = localStatus;

            // Preferred Locales
            var localesRef = this.content.PreferredLocales;
            // A null locale list from the stack becomes an empty collection, so PreferredLocales
            // never returns null.
            iLocaleStatus = (localesRef == null) ?
                new OpcLocaleCollection() : new OpcLocaleCollection(localesRef);

            // Request
            OperationContext opContext = this.content as OperationContext;
            // A SystemContext wraps an operation context, so request data is taken from the inner
            // context when the content is not an OperationContext itself.
            if (opContext == null && this.content is SystemContext sysContext) {
                opContext = sysContext.OperationContext as OperationContext;
            }
            // When no OperationContext can be found, the request type, request id, client id,
            // endpoint and session keep their default values.
            if (opContext != null) {
                iRequestType = (OpcRequestType)opContext.RequestType;
                iRequestID = opContext.RequestId;
                iEndpointIdentity = OpcEndpointIdentity.FromChannelContext(opContext.ChannelContext);
                iClientID = opContext.ClientHandle;
                iSession = (OpcSession)opContext.Session;
            }

            // Socket identity
            if (opContext is SessionJudgeManager.SocketEndpointSource socketContext) {
                EndPoint localEndpoint = socketContext.a();
                EndPoint remoteEndpoint = socketContext.b();
                // A socket identity is only created when both endpoints are known; otherwise
                // Socket stays null.
                if (localEndpoint != null && remoteEndpoint != null) {
                    iSocketIdentity = new OpcSocketIdentity(localEndpoint, remoteEndpoint);
                }
            }
        }

        #endregion


        #region Private Members

        /// <summary>
        /// Passes a status change made on the wrapper back to the stack operation context, so that
        /// setting a bad code ends the operation.
        /// </summary>
        private void OpcOperationContext_iLocalStatus_StatusChanged(Object sender, EventArgs e) {
            OperationContext opContext = this.content as OperationContext;
            if (opContext == null && this.content is SystemContext sysContext) {
                opContext = sysContext.OperationContext as OperationContext;
            }
            opContext?.SetStatusCode((StatusCode)ContainerUnwrapper.a<StatusCode>(OperationStatus).Code);
        }

        #endregion
    }
}
