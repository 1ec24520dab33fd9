/*
 * Creates and opens an OPC UA client session for an OpcClient, and routes the certificate
 * validator's events back to that client. CreateSession copies the client's transport settings
 * into the configuration's quotas and prepares the endpoint. It then loads the application
 * certificate unless the security policy is None, and may check the server certificate's domains
 * against the endpoint host. Finally it builds the channel and the session and opens it, disposing
 * the session if opening fails. The service overrides forward to the base Session unchanged.
 */
using System;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed class UaClientSession : Session
{
    /// <summary>
    /// Client whose configuration and certificate callbacks the validator handlers use. It must not
    /// be null.
    /// </summary>
    private readonly OpcClient owner;

    /// <summary>
    /// Private, so instances come only from CreateSession. Subscribing to the shared validator
    /// makes it hold delegates that point at this session.
    /// </summary>
    private UaClientSession(
        OpcClient owner, ITransportChannel channel,
        OpcApplicationConfiguration configuration, ConfiguredEndpoint endpoint,
        System.Security.Cryptography.X509Certificates.X509Certificate2 clientCertificate)
        : base(
            channel, configuration, endpoint, clientCertificate)
    {
        Guard.ThrowIfNullDeep(owner, nameof(owner), false);

        this.owner = owner;

        var validator = configuration.CertificateValidator;

        if (validator != null)
        {
            // Subscribed only when the configuration has a validator. Without one, neither handler
            // ever runs.
            validator.CertificateJudgement += this.OnCertificateCheck;
            validator.CertificateValidation += this.OnCertificateValidation;
        }
    }

    public OpcClient GetClient()
    {
        return this.owner;
    }

    public static UaClientSession CreateSession(OpcClient client, SessionSettings sessionConfiguration)
    {
        Guard.ThrowIfNullDeep(client, nameof(client), false);
        Guard.ThrowIfNullDeep(sessionConfiguration, nameof(sessionConfiguration), false);

        var transport = client.Transport;

        var transportQuotas = client.Configuration.TransportQuotas;

        // Creates missing quotas and stores them back on the configuration, so the assignments
        // below are not lost.
        if (transportQuotas == null)
        {
            transportQuotas = new TransportQuotas();
            client.Configuration.TransportQuotas = transportQuotas;
        }

        // Each transport value overwrites the matching quota, so the client's transport settings
        // win over any quota loaded from configuration.
        transportQuotas.ChannelLifetime = transport.ChannelLifetime.Value;
        transportQuotas.MaxArrayLength = transport.MaxArrayLength.Value;
        transportQuotas.MaxBufferSize = transport.MaxBufferSize.Value;
        transportQuotas.MaxByteStringLength = transport.MaxByteStringLength.Value;
        transportQuotas.MaxMessageSize = transport.MaxMessageSize.Value;
        transportQuotas.MaxStringLength = transport.MaxStringLength.Value;
        transportQuotas.OperationTimeout = transport.OperationTimeout.Value;
        transportQuotas.SecurityTokenLifetime = transport.SecurityTokenLifetime.Value;

        var endpoint = sessionConfiguration.GetEndpoint();

        // Builds an endpoint configuration from the client's configuration only when the endpoint
        // has none. An existing one is kept.
        if (endpoint.Configuration == null)
        {
            endpoint.Configuration = EndpointConfiguration.Create(client.Configuration);
        }

        UaClientSession session;

        var messageContext = client.Configuration.CreateMessageContext(false);

        // Refreshes the endpoint before its description and configuration are read below, so the
        // channel and the certificate checks see the server's current data.
        if (endpoint.UpdateBeforeConnect)
        {
            endpoint.UpdateFromServer();
        }

        var endpointDescription = endpoint.Description;
        var endpointConfiguration = endpoint.Configuration;

        System.Security.Cryptography.X509Certificates.X509Certificate2 serverCertificate;

        // Despite its name, serverCertificate receives the application certificate found through
        // the security configuration, or null under the None policy. It goes to both the channel
        // and the session.
        UaClientSession.GetClientCertificateFromServer(client, client.Configuration, endpoint, out serverCertificate);

        System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;

        // May throw here when the server certificate's domains do not match the host and the
        // client does not accept the mismatch.
        UaClientSession.GetClientCertificateFromUserIdentity(client, sessionConfiguration, endpoint, out certificate);

        var channel = SessionChannel.Create(
            client.Configuration, endpointDescription,
            endpointConfiguration, serverCertificate, messageContext);

        session = new UaClientSession(client, channel, client.Configuration, endpoint, serverCertificate);

        // create the session.
        session.KeepAliveInterval = client.KeepAlive.Interval;

        try
        {
            session.Open(
                sessionConfiguration.GetSessionName(),
                (uint)sessionConfiguration.GetTimeout(),
                sessionConfiguration.GetUserIdentity(),
                sessionConfiguration.GetLocales(),
                client.Security.VerifyServersCertificateDomains);
        }
        catch
        {
            // Disposes the half-built session on any failure, then rethrows with the original
            // stack.
            session.Dispose();
            throw;
        }

        return session;
    }

    /// <summary>
    /// Leaves the certificate null only when the policy URI exactly equals the None policy string.
    /// Any other policy requires a configured ApplicationCertificate that Find locates, or it
    /// throws BadConfigurationError.
    /// </summary>
    private static void GetClientCertificateFromServer(
        OpcClient client, OpcApplicationConfiguration configuration,
        ConfiguredEndpoint endpoint, out System.Security.Cryptography.X509Certificates.X509Certificate2 clientCertificate)
    {
        clientCertificate = null;

        if (endpoint.Description.SecurityPolicyUri != "http://opcfoundation.org/UA/SecurityPolicy#None")
        {
            var certificateIdentifier = configuration.SecurityConfiguration.ApplicationCertificate;

            if (certificateIdentifier == null)
            {
                throw new OpcException(client.SystemContext,
                    OpcStatusCode.BadConfigurationError, "ApplicationCertificate must be specified.");
            }

            // Blocks on the asynchronous lookup. GetAwaiter().GetResult() rethrows the original
            // exception rather than an AggregateException.
            clientCertificate = certificateIdentifier.Find(true).GetAwaiter().GetResult();

            if (clientCertificate == null)
            {
                throw new OpcException(client.SystemContext,
                    OpcStatusCode.BadConfigurationError, "ApplicationCertificate cannot be found.");
            }
        }
    }

    /// <summary>
    /// Decodes the server certificate from the endpoint description when the bytes are present. The
    /// domain check runs only when a certificate was decoded and the settings report IsKeepAlive.
    /// </summary>
    private static void GetClientCertificateFromUserIdentity(
        OpcClient client, SessionSettings connectionSettings,
        ConfiguredEndpoint endpoint, out System.Security.Cryptography.X509Certificates.X509Certificate2 clientCertificate)
    {
        clientCertificate = null;

        var serverCertificateData = endpoint.Description.ServerCertificate;

        if (serverCertificateData != null && serverCertificateData.Length > 0)
        {
            clientCertificate = OpcCertificateManager.LoadFromRawData(serverCertificateData);
        }

        if (clientCertificate != null && connectionSettings.IsKeepAlive())
        {
            var commonNameMatched = false;

            var domainsInCertificate = Utils.GetDomainsFromCertficate(clientCertificate);

            var hostName = endpoint.EndpointUrl.DnsSafeHost;

            // Swaps a loopback host for the machine's canonical name, so it can match a name in
            // the certificate. If resolution fails, the loopback name is compared as it is.
            if (hostName == "localhost" || hostName == "127.0.0.1")
            {
                string canonicalHostName;

                if (HostResolver.TryGetCanonicalHostName(out canonicalHostName))
                {
                    hostName = canonicalHostName;
                }
            }

            // Needs an exact, case-insensitive match and stops at the first one. For example, host
            // "Plant01" matches "plant01" but not "plant01.local".
            foreach (var domain in domainsInCertificate)
            {
                if (String.Equals(hostName, domain, StringComparison.OrdinalIgnoreCase))
                {
                    commonNameMatched = true; break;
                }
            }

            // One status value serves both for the validation-result lookup and for the exception
            // thrown below.
            var status = 0x80160000U;
            {
                var validationResult = OpcCertificateStores.GetValidationError((StatusCode)status);

                // The client is asked only when no domain matched, because && short-circuits. A
                // true answer accepts the certificate; false throws.
                if (!commonNameMatched && !client.RaiseCertificateValidationFailed(clientCertificate, validationResult, (OpcResult)status))
                {
                    throw new OpcException(client.SystemContext, (OpcResult)status);
                }
            }
        }
    }

    /// <summary>
    /// Forwards every argument unchanged to the base Session.
    /// </summary>
    public override ResponseHeader Browse(
        RequestHeader requestHeader,
        ViewDescription view,
        NodeId nodeToBrowse,
        uint maxResultsToReturn,
        BrowseDirection browseDirection,
        NodeId referenceTypeId,
        bool includeSubtypes,
        uint nodeClassMask,
        out byte[] continuationPoint,
        out ReferenceDescriptionCollection references)
    {
        return base.Browse(requestHeader, view, nodeToBrowse, maxResultsToReturn, browseDirection, referenceTypeId, includeSubtypes, nodeClassMask, out continuationPoint, out references);
    }

    public override ResponseHeader Browse(
        RequestHeader requestHeader,
        ViewDescription view,
        uint requestedMaxReferencesPerNode,
        BrowseDescriptionCollection nodesToBrowse,
        out BrowseResultCollection results,
        out DiagnosticInfoCollection diagnosticInfos)
    {
        return base.Browse(requestHeader, view, requestedMaxReferencesPerNode, nodesToBrowse, out results, out diagnosticInfos);
    }

    /// <summary>
    /// Continues a browse from a continuation point returned earlier. In OPC UA, releasing it frees
    /// the point on the server instead of fetching more references.
    /// </summary>
    public override ResponseHeader BrowseNext(
        RequestHeader requestHeader,
        bool releaseContinuationPoint,
        byte[] continuationPoint,
        out byte[] revisedContinuationPoint,
        out ReferenceDescriptionCollection references)
    {
        return base.BrowseNext(requestHeader, releaseContinuationPoint, continuationPoint, out revisedContinuationPoint, out references);
    }

    public override ResponseHeader BrowseNext(
        RequestHeader requestHeader,
        bool releaseContinuationPoints,
        ByteStringCollection continuationPoints,
        out BrowseResultCollection results,
        out DiagnosticInfoCollection diagnosticInfos)
    {
        return base.BrowseNext(requestHeader, releaseContinuationPoints, continuationPoints, out results, out diagnosticInfos);
    }

    public override ResponseHeader Call(
        RequestHeader requestHeader,
        CallMethodRequestCollection methodsToCall,
        out CallMethodResultCollection results,
        out DiagnosticInfoCollection diagnosticInfos)
    {
        return base.Call(requestHeader, methodsToCall, out results, out diagnosticInfos);
    }

    public override ResponseHeader Read(
        RequestHeader requestHeader,
        double maxAge,
        TimestampsToReturn timestampsToReturn,
        ReadValueIdCollection nodesToRead,
        out DataValueCollection results,
        out DiagnosticInfoCollection diagnosticInfos)
    {
        return base.Read(requestHeader, maxAge, timestampsToReturn, nodesToRead, out results, out diagnosticInfos);
    }

    public override ResponseHeader Write(
        RequestHeader requestHeader,
        WriteValueCollection nodesToWrite,
        out StatusCodeCollection results,
        out DiagnosticInfoCollection diagnosticInfos)
    {
        return base.Write(requestHeader, nodesToWrite, out results, out diagnosticInfos);
    }

    /// <summary>
    /// The owning client judges the two certificates and the impeachment, and its answer decides
    /// whether the finding is dismissed.
    /// </summary>
    private void OnCertificateCheck(CertificateValidator validator, CertificateJudgementEventArgs e)
    {
        e.Dismiss = owner.OnCertificateJudgement(e.First, e.Second, (OpcCertificateImpeachment)e.Impeachment, new OpcResult(e.Error));
    }

    /// <summary>
    /// Auto-acceptance covers only an Untrusted result, and only when
    /// AutoAcceptUntrustedCertificates is set. Without a security configuration, the incoming
    /// Accept value is kept.
    /// </summary>
    private void OnCertificateValidation(CertificateValidator validator, CertificateValidationEventArgs e)
    {
        var validationResult = OpcCertificateStores.GetValidationError(e.Error.StatusCode);

        var securityConfiguration = owner.Configuration.SecurityConfiguration;

        if (securityConfiguration != null)
        {
            e.Accept = validationResult == OpcCertificateValidationResult.Untrusted &&
                       securityConfiguration.AutoAcceptUntrustedCertificates;
        }

        // Otherwise the client decides. It is asked only when the certificate is not already
        // accepted.
        if (!e.Accept)
        {
            e.Accept = owner.RaiseCertificateValidationFailed(e.Certificate, validationResult, new OpcResult(e.Error));
        }
    }
}
