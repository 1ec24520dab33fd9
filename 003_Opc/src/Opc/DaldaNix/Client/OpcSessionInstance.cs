/*
 * Builds and opens an OPC UA client session for an OpcClient. It also routes the certificate
 * validator's callbacks to that client. Create copies the client's transport settings into the
 * stack configuration, refreshes the endpoint when asked, checks both certificates, creates the
 * channel and then opens the session. It disposes the session if opening fails. The constructor
 * attaches the validator event handlers and Dispose removes them, so the client stops receiving
 * validation callbacks once the session is gone. The many service overrides only forward to the
 * base Session.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Opc.Ua.Client;
using X509CertificateStore = System.Security.Cryptography.X509Certificates.X509Store;

namespace Opc.DaldaNix.Client
{
    internal sealed class OpcSessionInstance : Session
    {
        /// <summary>
        /// Keeps the validator the handlers were attached to, so Dispose detaches from that same
        /// object even if the configuration's validator is later replaced.
        /// </summary>
        private readonly CertificateValidator certificateValidator;

        private OpcSessionInstance(OpcClient owner, ITransportChannel channel, OpcApplicationConfiguration configuration, ConfiguredEndpoint endpoint, X509Certificate2 certificate)
            : base(channel, configuration, endpoint, certificate)
        {
            Assert.NotNull(owner, nameof(owner), false);

            this.Owner = owner;

            var validator = configuration.CertificateValidator;
            this.certificateValidator = validator;

            if (validator != null)
            {
                validator.CertificateJudgement += HandleValidatorCertificateJudgement;
                validator.CertificateValidation += HandleValidatorCertificateValidation;
            }
        }

        public OpcClient Owner { get; }

        /// <summary>
        /// Handlers are detached only on explicit disposal, before the base session is torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.certificateValidator != null)
            {
                this.certificateValidator.CertificateJudgement -= HandleValidatorCertificateJudgement;
                this.certificateValidator.CertificateValidation -= HandleValidatorCertificateValidation;
            }

            base.Dispose(disposing);
        }

        public static OpcSessionInstance Create(OpcClient client, OpcSessionConfiguration sessionConfiguration)
        {
            Assert.NotNull(client, nameof(client), false);
            Assert.NotNull(sessionConfiguration, nameof(sessionConfiguration), false);

            var client_configuration = client.Transport;
            // Creates and stores a TransportQuotas object when the configuration has none, so the
            // values copied below persist on the client configuration.
            var session_quotas = client.Configuration.TransportQuotas ?? (client.Configuration.TransportQuotas = new TransportQuotas());
            // transport quotas
            session_quotas.ChannelLifetime = client_configuration.ChannelLifetime.Value;
            session_quotas.MaxArrayLength = client_configuration.MaxArrayLength.Value;
            session_quotas.MaxBufferSize = client_configuration.MaxBufferSize.Value;
            session_quotas.MaxByteStringLength = client_configuration.MaxByteStringLength.Value;
            session_quotas.MaxMessageSize = client_configuration.MaxMessageSize.Value;
            session_quotas.MaxStringLength = client_configuration.MaxStringLength.Value;
            session_quotas.OperationTimeout = client_configuration.OperationTimeout.Value;
            session_quotas.SecurityTokenLifetime = client_configuration.SecurityTokenLifetime.Value;
            var endpoint = sessionConfiguration.Endpoint;

            // An endpoint without its own configuration inherits one built from the client
            // configuration.
            if (endpoint.Configuration == null)
            {
                endpoint.Configuration = EndpointConfiguration.Create(client.Configuration);
            }

            OpcSessionInstance session;
            var serviceMessageContext = client.Configuration.CreateMessageContext();

            // Refreshes the endpoint before its description is read, so the certificate checks and
            // the channel use the server's current data.
            if (endpoint.UpdateBeforeConnect)
            {
                endpoint.UpdateFromServer();
            }

            var description = endpoint.Description;
            var configuration = endpoint.Configuration;

            // Both certificate checks run before any channel exists, so a failure here leaves
            // nothing to clean up.
            ValidateClientCertificate(client, client.Configuration, endpoint, out var clientCertificate);
            ValidateServerCertificate(client, sessionConfiguration, endpoint, out var serverCertificate);

            var channel = SessionChannel.Create(
                client.Configuration,
                description,
                configuration,
                clientCertificate,
                serviceMessageContext);

            session = new OpcSessionInstance(client, channel, client.Configuration, endpoint, clientCertificate);
            // The keep-alive interval is set before Open so it applies from the start of the
            // session.
            session.KeepAliveInterval = client.KeepAlive.Interval;

            try
            {
                session.Open(
                    sessionConfiguration.SessionName,
                    (uint)sessionConfiguration.SessionTimeout,
                    sessionConfiguration.UserIdentity,
                    sessionConfiguration.Locales,
                    client.Security.VerifyServersCertificateDomains);
            }
            catch
            {
                // Disposing a half-opened session also detaches the validator handlers that the
                // constructor attached.
                session.Dispose();

                throw;
            }

            return session;
        }

        /// <summary>
        /// With security policy None no client certificate is needed, and the output stays null.
        /// Any other policy requires a configured certificate that can be found, or an OpcException
        /// with BadConfigurationError is thrown.
        /// </summary>
        private static void ValidateClientCertificate(OpcClient client, OpcApplicationConfiguration configuration, ConfiguredEndpoint endpoint, out X509Certificate2 certificate)
        {
            certificate = null;

            if (endpoint.Description.SecurityPolicyUri != SecurityPolicies.None)
            {
                var identifier = configuration.SecurityConfiguration.ApplicationCertificate;

                if (identifier == null)
                {
                    throw new OpcException(client.SystemContext, OpcStatusCode.BadConfigurationError, "ApplicationCertificate must be specified.");
                }

                // Find(true) asks for a certificate that has its private key. The asynchronous
                // lookup blocks here until it finishes.
                certificate = identifier.Find(true).GetAwaiter().GetResult();

                if (certificate == null)
                {
                    throw new OpcException(client.SystemContext, OpcStatusCode.BadConfigurationError, "ApplicationCertificate cannot be found.");
                }
            }
        }

        /// <summary>
        /// A missing or empty server certificate in the endpoint description leaves the certificate
        /// null, and the domain check below is skipped.
        /// </summary>
        private static void ValidateServerCertificate(OpcClient client, OpcSessionConfiguration configuration, ConfiguredEndpoint endpoint, out X509Certificate2 certificate)
        {
            certificate = null;

            byte[] serverCertificateRaw = endpoint.Description.ServerCertificate;

            if (serverCertificateRaw != null && serverCertificateRaw.Length > 0)
            {
                certificate = OpcCertificateManager.Resolve(serverCertificateRaw);
            }

            if (certificate != null && configuration.VerifyServersCertificateDomains)
            {
                // verify domain names
                bool found = false;
                var domains = Utils.GetDomainsFromCertficate(certificate);
                string hostName = endpoint.EndpointUrl.DnsSafeHost;

                // A loopback URL is replaced by the machine's host name when it can be found. A
                // certificate issued for the machine's name can then still match a local
                // connection.
                if (hostName == "localhost" || hostName == "127.0.0.1")
                {
                    if (DnsHelper.TryGetHostName(out var _tempHostName))
                    {
                        hostName = _tempHostName;
                    }
                }

                foreach (var domain in domains)
                {
                    // Host names are compared without regard to case. The first match ends the
                    // search.
                    if (String.Equals(hostName, domain, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }

                var statusCode = (uint)StatusCodes.BadCertificateHostNameInvalid;

                // On a mismatch the client's validation-failed hook decides. A true answer accepts
                // the certificate, and a false one throws BadCertificateHostNameInvalid.
                if (!found && !client.RaiseCertificateValidationFailed(certificate, OpcCertificateStores.ToValidationResult(statusCode), (OpcResult)statusCode))
                {
                    throw new OpcException(client.SystemContext, (OpcResult)statusCode);
                }
            }
        }

        /// <summary>
        /// These service overrides add no behaviour and pass every argument and out value straight
        /// to the base Session.
        /// </summary>
        public override ResponseHeader Browse(RequestHeader header, ViewDescription view, NodeId nodeToBrowse, uint maxResultsToReturn, BrowseDirection browseDirection, NodeId referenceTypeId, bool includeSubtypes, uint nodeClassMask, out byte[] continuationPoint, out ReferenceDescriptionCollection references)
        {
            return base.Browse(header, view, nodeToBrowse, maxResultsToReturn, browseDirection, referenceTypeId, includeSubtypes, nodeClassMask, out continuationPoint, out references);
        }

        public override ResponseHeader Browse(RequestHeader header, ViewDescription view, uint requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.Browse(header, view, requestedMaxReferencesPerNode, nodesToBrowse, out results, out diagnosticInfos);
        }

        public override ResponseHeader BrowseNext(RequestHeader header, bool releaseContinuationPoint, byte[] continuationPoint, out byte[] revisedContinuationPoint, out ReferenceDescriptionCollection references)
        {
            return base.BrowseNext(header, releaseContinuationPoint, continuationPoint, out revisedContinuationPoint, out references);
        }

        public override ResponseHeader BrowseNext(RequestHeader header, bool releaseContinuationPoints, ByteStringCollection continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.BrowseNext(header, releaseContinuationPoints, continuationPoints, out results, out diagnosticInfos);
        }

        public override ResponseHeader Call(RequestHeader header, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.Call(header, methodsToCall, out results, out diagnosticInfos);
        }

        public override ResponseHeader Read(RequestHeader header, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.Read(header, maxAge, timestampsToReturn, nodesToRead, out results, out diagnosticInfos);
        }

        public override ResponseHeader Write(RequestHeader header, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return base.Write(header, nodesToWrite, out results, out diagnosticInfos);
        }

        private void HandleValidatorCertificateJudgement(CertificateValidator sender, CertificateJudgementEventArgs e)
        {
            // The client's answer decides whether the validator dismisses the reported impeachment
            // of the certificate pair.
            e.Dismiss = Owner.RaiseCertificateJudgement(
                e.First,
                e.Second,
                (OpcCertificateImpeachment)e.Impeachment,
                new OpcResult(e.Error));
        }

        private void HandleValidatorCertificateValidation(CertificateValidator sender, CertificateValidationEventArgs e)
        {
            var validation_result = OpcCertificateStores.ToValidationResult(e.Error.StatusCode);
            var security_configuration = Owner.Configuration.SecurityConfiguration;

            if (security_configuration != null)
            {
                // Auto-acceptance applies only when the result maps to Untrusted and the
                // configuration allows untrusted certificates. If the security configuration is
                // null, e.Accept keeps the value it arrived with.
                e.Accept = validation_result == OpcCertificateValidationResult.Untrusted &&
                           security_configuration.AutoAcceptUntrustedCertificates;
            }

            // Anything not already accepted is passed to the client, whose return value becomes
            // the final decision.
            if (!e.Accept)
            {
                e.Accept = Owner.RaiseCertificateValidationFailed(
                    e.Certificate,
                    validation_result,
                    new OpcResult(e.Error));
            }
        }
    }
}
