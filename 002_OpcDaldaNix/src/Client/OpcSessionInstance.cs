/*
 * Opens an OPC UA session for an OpcClient and routes certificate checks back to that client.
 * Create copies the client's transport settings into the SDK TransportQuotas and makes sure the
 * endpoint has a configuration, refreshing it from the server if asked. It then resolves client
 * and server certificates, builds the channel, constructs the instance and opens it, disposing it
 * if Open throws. The constructor subscribes to the configuration's CertificateValidator events
 * and Dispose unsubscribes, so validator events reach the Owner only while the session is
 * undisposed. The service overrides pass straight through to the base Session.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    internal sealed class OpcSessionInstance : Session
    {
        /// <summary>
        /// Kept so Dispose detaches from the same validator instance the constructor attached to.
        /// </summary>
        private readonly CertificateValidator certificateValidator;

        #region Private Constructors

        /// <summary>
        /// Private so instances come only from Create, which prepares the channel and certificates
        /// first.
        /// </summary>
        private OpcSessionInstance(OpcClient owner, ITransportChannel channel, OpcApplicationConfiguration configuration, ConfiguredEndpoint endpoint, X509Certificate2 certificate)
            : base(channel, configuration, endpoint, certificate)
        {
            Contract.Requires(
                owner != null,
                nameof(owner));
            
            Owner = owner;

            var certificateValidator = configuration.CertificateValidator;
            this.certificateValidator = certificateValidator;

            // Without a validator no judgement or validation events are forwarded to the Owner.
            if (certificateValidator != null)
            {
                certificateValidator.CertificateJudgement += HandleValidatorCertificateJudgement;
                certificateValidator.CertificateValidation += HandleValidatorCertificateValidation;
            }
        }

        #endregion

        #region Public Properties

        public OpcClient Owner { get; }

        #endregion

        /// <summary>
        /// Detaches this session's handlers from the shared validator.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The validator lives on the shared configuration and holds delegates to this session,
            // so explicit disposal removes them to stop forwarding events for a closed session.
            if (disposing && this.certificateValidator != null)
            {
                this.certificateValidator.CertificateJudgement -= HandleValidatorCertificateJudgement;
                this.certificateValidator.CertificateValidation -= HandleValidatorCertificateValidation;
            }

            base.Dispose(disposing);
        }

        #region Public Methods

        public static OpcSessionInstance Create(OpcClient client, OpcSessionConfiguration sessionConfiguration)
        {
            Contract.Requires(
                client != null,
                nameof(client));
            Contract.Requires(
                sessionConfiguration != null,
                nameof(sessionConfiguration));

            var transportConfiguration = client.Transport;
            var transportQuotas = client.Configuration.TransportQuotas;

            // A missing quota object is created and stored back on the client configuration, so
            // later sessions reuse it.
            if (transportQuotas == null)
            {
                transportQuotas = new TransportQuotas();

                client.Configuration.TransportQuotas = transportQuotas;
            }

            // The client's transport settings overwrite the quota values on every Create, so each
            // new session picks up the current client settings.
            transportQuotas.ChannelLifetime = transportConfiguration.ChannelLifetime.Value;
            transportQuotas.MaxArrayLength = transportConfiguration.MaxArrayLength.Value;
            transportQuotas.MaxBufferSize = transportConfiguration.MaxBufferSize.Value;
            transportQuotas.MaxByteStringLength = transportConfiguration.MaxByteStringLength.Value;
            transportQuotas.MaxMessageSize = transportConfiguration.MaxMessageSize.Value;
            transportQuotas.MaxStringLength = transportConfiguration.MaxStringLength.Value;
            transportQuotas.OperationTimeout = transportConfiguration.OperationTimeout.Value;
            transportQuotas.SecurityTokenLifetime = transportConfiguration.SecurityTokenLifetime.Value;

            var endpoint = sessionConfiguration.Endpoint;

            if (endpoint.Configuration == null)
            {
                // An endpoint without a configuration gets one derived from the client
                // configuration before the channel is built.
                endpoint.Configuration = EndpointConfiguration.Create(client.Configuration);
            }

            var service = client.Configuration.CreateMessageContext();

            // Refreshing first makes the description, security policy and server certificate read
            // below reflect the server's current endpoint.
            if (endpoint.UpdateBeforeConnect)
            {
                endpoint.UpdateFromServer();
            }

            var description = endpoint.Description;
            var serviceConfiguration = endpoint.Configuration;

            // Both certificate steps run before the channel exists, so a configuration or
            // host-name error stops Create before any connection is opened.
            ValidateClientCertificate(client, client.Configuration, endpoint, out var clientCertificate);
            ValidateServerCertificate(client, sessionConfiguration, endpoint, out var serverCertificate);

            var channel = SessionChannel.Create(
                client.Configuration,
                description,
                serviceConfiguration,
                clientCertificate,
                service);

            var result = new OpcSessionInstance(client, channel, client.Configuration, endpoint, clientCertificate);

            result.KeepAliveInterval = client.KeepAlive.Interval;

            try
            {
                // The session timeout is cast to UInt32, and the domain flag comes from the
                // client's Security settings.
                result.Open(
                    sessionConfiguration.SessionName,
                    (UInt32)sessionConfiguration.SessionTimeout,
                    sessionConfiguration.UserIdentity,
                    sessionConfiguration.Locales,
                    client.Security.VerifyServersCertificateDomains
                );
            }
            catch
            {
                // A failed Open disposes the half-built session, which also detaches its validator
                // handlers, then rethrows the original exception.
                result.Dispose();

                throw;
            }

            return result;
        }

        /// <summary>
        /// This and the following overrides forward their arguments unchanged to the base Session.
        /// </summary>
        public override ResponseHeader Browse(RequestHeader header, ViewDescription view, NodeId nodeToBrowse, UInt32 maxResultsToReturn, BrowseDirection browseDirection, NodeId referenceTypeId, Boolean includeSubtypes, UInt32 nodeClassMask, out Byte[] continuationPoint, out ReferenceDescriptionCollection references)
        {
            return base.Browse(header, view, nodeToBrowse, maxResultsToReturn, browseDirection, referenceTypeId, includeSubtypes, nodeClassMask, out continuationPoint, out references);
        }

        public override ResponseHeader Browse(RequestHeader header, ViewDescription view, UInt32 requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.Browse(header, view, requestedMaxReferencesPerNode, nodesToBrowse, out results, out diagnosticInfos);
        }

        public override ResponseHeader BrowseNext(RequestHeader header, Boolean releaseContinuationPoint, Byte[] continuationPoint, out Byte[] revisedContinuationPoint, out ReferenceDescriptionCollection references)
        {
            return base.BrowseNext(header, releaseContinuationPoint, continuationPoint, out revisedContinuationPoint, out references);
        }

        public override ResponseHeader BrowseNext(RequestHeader header, Boolean releaseContinuationPoints, ByteStringCollection continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.BrowseNext(header, releaseContinuationPoints, continuationPoints, out results, out diagnosticInfos);
        }

        public override ResponseHeader Call(RequestHeader header, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.Call(header, methodsToCall, out results, out diagnosticInfos);
        }

        public override ResponseHeader Read(RequestHeader header, Double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.Read(header, maxAge, timestampsToReturn, nodesToRead, out results, out diagnosticInfos);
        }

        public override ResponseHeader Write(RequestHeader header, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.Write(header, nodesToWrite, out results, out diagnosticInfos);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Under SecurityPolicies.None no client certificate is needed and the out value stays
        /// null. Otherwise the configured application certificate must exist and be found, or an
        /// OpcException with BadConfigurationError is thrown.
        /// </summary>
        private static void ValidateClientCertificate(OpcClient client, OpcApplicationConfiguration configuration, ConfiguredEndpoint endpoint, out X509Certificate2 certificate)
        {
            certificate = null;

            if (endpoint.Description.SecurityPolicyUri != SecurityPolicies.None)
            {
                var identification = configuration.SecurityConfiguration.ApplicationCertificate;

                if (identification == null)
                {
                    throw new OpcException(client.SystemContext, OpcStatusCode.BadConfigurationError,
                        "The client identification is not configured.");
                }

                // Blocks on the asynchronous lookup, and Find(true) requests the certificate
                // together with its private key.
                certificate = identification.Find(true).GetAwaiter().GetResult();

                if (certificate == null)
                {
                    throw new OpcException(client.SystemContext, OpcStatusCode.BadConfigurationError,
                        "The identification was not found for client.");
                }
            }
        }

        /// <summary>
        /// Decodes the server certificate from the endpoint description and, when domain
        /// verification is on, checks that the endpoint host appears among the certificate's
        /// domains.
        /// </summary>
        private static void ValidateServerCertificate(OpcClient client, OpcSessionConfiguration configuration, ConfiguredEndpoint endpoint, out X509Certificate2 certificate)
        {
            certificate = null;

            String hostname;
            var serverCertificate = endpoint.Description.ServerCertificate;

            // Null or empty raw data leaves the certificate null, which also skips the domain
            // check.
            if (serverCertificate != null &&
                serverCertificate.Length != 0)
            {
                certificate = OpcCertificateManager.GetCertificateFromRawData(serverCertificate);
            }

            if (certificate != null &&
                configuration.VerifyServersCertificateDomains)
            {
                var domainMatch = false;

                var domainList = Utils.GetDomainsFromCertficate(certificate);

                hostname = endpoint.EndpointUrl.DnsSafeHost;

                if (hostname == "localhost" || hostname == "127.0.0.1")
                {
                    if (DnsHelper.TryGetHostName(out var resolvedHostname))
                    {
                        hostname = resolvedHostname;
                    }
                }

                foreach (var domain in domainList)
                {
                    // The comparison is exact apart from case: host PLC1 matches domain plc1, but
                    // not plc1.local.
                    if (String.Equals(hostname, domain, StringComparison.OrdinalIgnoreCase))
                    {
                        domainMatch = true;
                        break;
                    }
                }

                var error = StatusCodes.BadCertificateHostNameInvalid;

                if (!domainMatch)
                {
                    var result = OpcCertificateStores.ToValidationResult(error);

                    // The client may accept the mismatch. Create fails with
                    // BadCertificateHostNameInvalid only if NotifyCertificateValidationFailed
                    // returns false.
                    if (!client.NotifyCertificateValidationFailed(certificate, result, (OpcResult)error))
                    {
                        throw new OpcException(client.SystemContext, (OpcResult)error);
                    }
                }
            }
        }

        private void HandleValidatorCertificateJudgement(CertificateValidator sender, CertificateJudgementEventArgs e)
        {
            // The owner's answer sets Dismiss, so the client's judgement handlers decide whether
            // the validator's verdict is dismissed.
            e.Dismiss = Owner.RaiseCertificateJudgement(e.First, e.Second, (OpcCertificateImpeachment) e.Impeachment, new OpcResult(e.Error));
        }

        private void HandleValidatorCertificateValidation(CertificateValidator sender, CertificateValidationEventArgs e)
        {
            var statusCode  = e.Error.StatusCode;
            var validationResult = OpcCertificateStores.ToValidationResult(statusCode);

            var configuration = Owner.Configuration.SecurityConfiguration;

            if (configuration != null)
            {
                // Auto-accept applies only to an Untrusted result with
                // AutoAcceptUntrustedCertificates on, and every other result is set to rejected
                // here. Without a security configuration, e.Accept keeps its incoming value.
                e.Accept = (validationResult == OpcCertificateValidationResult.Untrusted) &&
                           configuration.AutoAcceptUntrustedCertificates;
            }

            if (!e.Accept)
            {
                // Anything not accepted so far is offered to the owner, whose answer becomes the
                // final acceptance.
                e.Accept = Owner.NotifyCertificateValidationFailed(e.Certificate, validationResult, new OpcResult(e.Error));
            }
        }

        #endregion
    }
}
