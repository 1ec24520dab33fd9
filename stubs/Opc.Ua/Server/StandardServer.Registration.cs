// Stand-in of the OPC UA stack, written from this project's callers: a started server registers itself
// with the discovery server at the registration endpoint of its configuration, again every
// MaxRegistrationInterval, and goes offline there when it stops. A discovery server does not register.
using System;
using System.Threading;

namespace Opc.Ua.Server
{
    public partial class StandardServer
    {
        private readonly object registrationLock = new object();
        private Timer registrationTimer;
        private bool registrationActive;
        private bool registered;

        #region Registration
        /// <summary>Registers the server now and then every MaxRegistrationInterval (0 turns it off).</summary>
        private void StartRegistration()
        {
            var configuration = Configuration;
            var interval = configuration.ServerConfiguration?.MaxRegistrationInterval ?? 0;

            if (configuration.ApplicationType == ApplicationType.DiscoveryServer || interval <= 0) {
                return;
            }

            lock (registrationLock) {
                registrationActive = true;
                registered = RegisterWithDiscoveryServer(true);
                registrationTimer = new Timer(OnRegistrationDue, null, interval, interval);
            }
        }

        /// <summary>Stops the registrations and tells the discovery server that the server goes offline.</summary>
        private void StopRegistration()
        {
            lock (registrationLock) {
                if (!registrationActive) {
                    return;
                }

                registrationActive = false;
                registrationTimer?.Dispose();
                registrationTimer = null;

                if (registered) {
                    RegisterWithDiscoveryServer(false);
                    registered = false;
                }
            }
        }

        private void OnRegistrationDue(object state)
        {
            lock (registrationLock) {
                if (registrationActive) {
                    registered = RegisterWithDiscoveryServer(true) || registered;
                }
            }
        }

        /// <summary>Calls RegisterServer on the discovery server; false when it can't be reached or refuses.</summary>
        private bool RegisterWithDiscoveryServer(bool isOnline)
        {
            var configuration = Configuration;
            var endpoint = configuration.ServerConfiguration.RegistrationEndpoint ?? new EndpointDescription(Utils.DiscoveryUrls[0]);

            var server = new RegisteredServer() {
                ServerUri = configuration.ApplicationUri,
                ProductUri = configuration.ProductUri,
                ServerType = configuration.ApplicationType,
                DiscoveryUrls = new StringCollection(EndpointUrls),
                IsOnline = isOnline
            };
            server.ServerNames.Add(new LocalizedText(configuration.ApplicationName));

            try {
                using (var client = RegistrationClient.Create(configuration, endpoint, EndpointConfiguration.Create(configuration), InstanceCertificate)) {
                    client.RegisterServer(null, server);
                }
                return true;
            }
            catch (Exception) {
                return false;
            }
        }
        #endregion
    }
}
