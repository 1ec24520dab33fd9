// Stand-in of the OPC UA stack, written from this project's callers: the client's transport channel
// and service clients. There is no wire protocol: a channel opened on an endpoint URL calls the
// service methods of the server that registered that URL in InProcessServers; a URL that no started
// server holds fails like a refused connection (BadNotConnected).
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Opc.Ua
{
    #region Transport

    /// <summary>A channel to a server endpoint.</summary>
    public partial interface ITransportChannel : IDisposable
    {
        EndpointDescription EndpointDescription { get; }

        EndpointConfiguration EndpointConfiguration { get; }

        ServiceMessageContext MessageContext { get; }

        int OperationTimeout { get; set; }

        void Close();
    }

    /// <summary>The in-process channel of a session: it reaches the server registered under the endpoint URL.</summary>
    public partial class SessionChannel : ITransportChannel
    {
        private static int lastChannelId;
        private readonly string channelId;
        private volatile bool closed;
        private volatile bool reached;

        protected SessionChannel(EndpointDescription description, EndpointConfiguration configuration, X509Certificate2 clientCertificate, ServiceMessageContext messageContext)
        {
            EndpointDescription = description;
            EndpointConfiguration = configuration ?? EndpointConfiguration.Create();
            ClientCertificate = clientCertificate;
            MessageContext = messageContext ?? new ServiceMessageContext();
            OperationTimeout = EndpointConfiguration.OperationTimeout;
            channelId = "InProcess-" + Interlocked.Increment(ref lastChannelId);
        }

        public EndpointDescription EndpointDescription { get; }

        public EndpointConfiguration EndpointConfiguration { get; }

        public ServiceMessageContext MessageContext { get; }

        public X509Certificate2 ClientCertificate { get; }

        public int OperationTimeout { get; set; }

        /// <summary>Opens a channel to the endpoint; throws BadNotConnected when no started server holds its URL.</summary>
        public static ITransportChannel Create(ApplicationConfiguration configuration, EndpointDescription description, EndpointConfiguration endpointConfiguration, X509Certificate2 clientCertificate, ServiceMessageContext messageContext)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));

            var channel = new SessionChannel(description, endpointConfiguration ?? EndpointConfiguration.Create(configuration), clientCertificate, messageContext);
            channel.GetServer();
            return channel;
        }

        /// <summary>
        /// The server of the endpoint URL: BadNotConnected when none is started there, BadConnectionClosed when
        /// the server it reached was stopped since, BadSecureChannelClosed once the channel is closed.
        /// </summary>
        public SessionServerBase GetServer()
        {
            if (closed)
                throw new ServiceResultException(StatusCodes.BadSecureChannelClosed);

            var server = InProcessServers.FindForClient(EndpointDescription.EndpointUrl);

            if (server == null && reached)
                throw new ServiceResultException(StatusCodes.BadConnectionClosed, "The server at " + EndpointDescription.EndpointUrl + " was stopped.");

            if (server == null)
                throw new ServiceResultException(StatusCodes.BadNotConnected, "No server is listening at " + EndpointDescription.EndpointUrl + ".");

            reached = true;
            return server;
        }

        /// <summary>Calls the server with this channel as the secure channel of the calling thread.</summary>
        public T Invoke<T>(Func<SessionServerBase, T> call)
        {
            var server = GetServer();
            var previous = SecureChannelContext.Current;
            SecureChannelContext.Current = new SecureChannelContext(channelId, EndpointDescription, RequestEncoding.Binary);

            try
            {
                return call(server);
            }
            finally
            {
                SecureChannelContext.Current = previous;
            }
        }

        public void Close()
        {
            closed = true;
        }

        public void Dispose()
        {
            Close();
        }
    }

    #endregion

    #region ClientBase

    /// <summary>The base of the service clients: the channel, request headers and response checks.</summary>
    public partial class ClientBase : IDisposable
    {
        private static int lastRequestHandle;
        private ITransportChannel channel;

        public ClientBase(ITransportChannel channel)
        {
            this.channel = channel;
        }

        public ITransportChannel TransportChannel
        {
            get { return channel; }
            protected set { channel = value; }
        }

        public ServiceMessageContext MessageContext => channel?.MessageContext;

        public EndpointDescription Endpoint => channel?.EndpointDescription;

        public bool Disposed { get; private set; }

        public int OperationTimeout
        {
            get { return channel != null ? channel.OperationTimeout : 0; }
            set { if (channel != null) channel.OperationTimeout = value; }
        }

        /// <summary>The token the server identifies the session with (null before the session is created).</summary>
        protected NodeId AuthenticationToken { get; set; }

        /// <summary>Fills in the handle, time, timeout and session token of a request header.</summary>
        protected virtual void UpdateRequestHeader(RequestHeader header)
        {
            if (header.RequestHandle == 0)
                header.RequestHandle = (uint)Interlocked.Increment(ref lastRequestHandle);

            if (header.Timestamp == DateTime.MinValue)
                header.Timestamp = DateTime.UtcNow;

            if (header.TimeoutHint == 0)
                header.TimeoutHint = (uint)Math.Max(0, OperationTimeout);

            if (NodeId.IsNull(header.AuthenticationToken))
                header.AuthenticationToken = AuthenticationToken;
        }

        /// <summary>Calls the server over the channel; a bad service result is thrown.</summary>
        protected ResponseHeader Invoke(RequestHeader requestHeader, Func<SessionServerBase, RequestHeader, ResponseHeader> call)
        {
            if (Disposed)
                throw new ServiceResultException(StatusCodes.BadSecureChannelClosed);

            if (!(channel is SessionChannel sessionChannel))
                throw new ServiceResultException(StatusCodes.BadNotConnected);

            if (requestHeader == null)
                requestHeader = new RequestHeader();

            UpdateRequestHeader(requestHeader);

            var response = sessionChannel.Invoke(server => call(server, requestHeader));

            if (response != null && StatusCode.IsBad(response.ServiceResult))
                throw new ServiceResultException(new ServiceResult(response.ServiceResult));

            return response;
        }

        /// <summary>
        /// Calls the server over the channel with the request structure of the service. As at an endpoint of the
        /// stack, a server that processes requests hears of the request before the service runs and of the response
        /// (or the error) after it; the service gets the request's header as the processor left it.
        /// </summary>
        protected ResponseHeader Invoke(IServiceRequest request, Func<SessionServerBase, RequestHeader, ResponseHeader> call, Func<ResponseHeader, IServiceResponse> response)
        {
            return Invoke(request.RequestHeader, (server, header) =>
            {
                if (!(server is SessionEndpoint.IRequestProcessor processor))
                    return call(server, header);

                request.RequestHeader = header;
                processor.Process(request);

                ResponseHeader responseHeader = null;
                Exception error = null;

                try
                {
                    return responseHeader = call(server, request.RequestHeader);
                }
                catch (Exception e)
                {
                    error = e;
                    throw;
                }
                finally
                {
                    var fault = new ResponseHeader { RequestHandle = header.RequestHandle, Timestamp = DateTime.UtcNow, ServiceResult = (error as ServiceResultException)?.StatusCode ?? StatusCodes.BadUnexpectedError };
                    processor.ProcessCompleted(request, response(responseHeader ?? fault), error);
                }
            });
        }

        /// <summary>Throws BadUnexpectedError when the response does not hold one result per request.</summary>
        public static void ValidateResponse(IList response, IList request)
        {
            if (response == null || request == null || response.Count != request.Count)
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server returned a list without the expected number of elements.");
        }

        /// <summary>Throws BadUnexpectedError when the diagnostics are neither empty nor one per request.</summary>
        public static void ValidateDiagnosticInfos(DiagnosticInfoCollection response, IList request)
        {
            if (response != null && response.Count > 0 && (request == null || response.Count != request.Count))
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server forgot to fill in the DiagnosticInfos array correctly when returning an operation level error.");
        }

        public virtual StatusCode Close()
        {
            channel?.Close();
            return StatusCodes.Good;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !Disposed)
            {
                Disposed = true;
                channel?.Dispose();
            }
        }
    }

    #endregion

    #region DiscoveryClient

    /// <summary>Asks a server for its endpoints and for the servers it knows.</summary>
    public partial class DiscoveryClient : ClientBase
    {
        protected DiscoveryClient(ITransportChannel channel) : base(channel)
        {
        }

        public static DiscoveryClient Create(Uri discoveryUrl, EndpointConfiguration configuration)
        {
            if (discoveryUrl == null)
                throw new ArgumentNullException(nameof(discoveryUrl));

            var description = new EndpointDescription(discoveryUrl.ToString());
            return new DiscoveryClient(SessionChannel.Create(null, description, configuration, null, null));
        }

        public static DiscoveryClient Create(Uri discoveryUrl)
        {
            return Create(discoveryUrl, EndpointConfiguration.Create());
        }

        public virtual EndpointDescriptionCollection GetEndpoints(StringCollection profileUris)
        {
            EndpointDescriptionCollection endpoints = null;
            string url = Endpoint.EndpointUrl;

            Invoke(null, (server, header) => server.GetEndpoints(header, url, null, profileUris, out endpoints));
            return endpoints ?? new EndpointDescriptionCollection();
        }

        public virtual ApplicationDescriptionCollection FindServers(StringCollection serverUris)
        {
            ApplicationDescriptionCollection servers = null;
            string url = Endpoint.EndpointUrl;

            Invoke(null, (server, header) => server.FindServers(header, url, null, serverUris, out servers));
            return servers ?? new ApplicationDescriptionCollection();
        }
    }

    #endregion

    #region Content exchange of the SDK's wrappers

    /// <summary>A change of the stack object a wrapper holds.</summary>
    public partial interface ITransition<T>
    {
        T OldValue { get; }

        T NewValue { get; }

        void Commit();

        void Rollback();
    }

    /// <summary>A transition that sets the value through a delegate.</summary>
    public partial class DelegateTransition<T> : ITransition<T>
    {
        private readonly Action<T> setter;

        public DelegateTransition(T oldValue, T newValue, Action<T> setter)
        {
            OldValue = oldValue;
            NewValue = newValue;
            this.setter = setter;
        }

        public T OldValue { get; }

        public T NewValue { get; }

        public void Commit()
        {
            setter?.Invoke(NewValue);
        }

        public void Rollback()
        {
            setter?.Invoke(OldValue);
        }
    }

    /// <summary>A wrapper whose stack object can be exchanged (e.g. after a reconnect).</summary>
    public partial interface IStackObjectContainer<T>
    {
        ITransition<T> ExchangeContent(T value);
    }

    #endregion
}
