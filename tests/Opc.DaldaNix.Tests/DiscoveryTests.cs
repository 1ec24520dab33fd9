/*
 * Checks discovery in several ways. A discovery client must see the example server's endpoint and
 * server entry. A server must register with a discovery server and be gone from it after Stop. A
 * discovery server must also listen on extra base addresses. Other tests cover the strength of
 * automatically chosen security policies and a certificate saved and loaded as PFX.
 */
using System;
using System.IO;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    [Collection(ServerCollection.Name)]
    public class DiscoveryTests
    {
        [Fact]
        public void DiscoveryClientFindsTheServersEndpoint()
        {
            using (var server = ExampleSettings.StartServer())
            using (var discovery = new OpcDiscoveryClient(ExampleSettings.Address))
            {
                var endpoints = discovery.DiscoverEndpoints();
                Assert.NotEmpty(endpoints);
                Assert.Contains(endpoints, e => e.Url == new Uri(ExampleSettings.Address));

                var servers = discovery.DiscoverServers();
                Assert.Contains(servers, s => s.DiscoveryUrls.Any(u => u == new Uri(ExampleSettings.Address)));

                server.Stop();
            }
        }

        [Fact]
        public void AutomaticSecurityPolicyGivesSignAndEncryptTheStrongerAlgorithm()
        {
            // Only the mode is given, so the algorithm is chosen automatically. Sign-and-encrypt
            // must pick Basic256 and rank above sign only.
            var sign = new OpcSecurityPolicy(OpcSecurityMode.Sign);
            var signAndEncrypt = new OpcSecurityPolicy(OpcSecurityMode.SignAndEncrypt);
            Assert.Equal(OpcSecurityAlgorithm.Basic256, signAndEncrypt.Algorithm);
            Assert.True(signAndEncrypt.Level > sign.Level);
        }

        [Fact]
        public void ServerRegistersWithTheDiscoveryServerWhereADiscoveryClientFindsIt()
        {
            // The next test reuses port 48418 for its own discovery server; each test stops and
            // disposes its servers before it ends.
            const string DiscoveryAddress = "opc.tcp://localhost:48418/";
            const string ServerAddress = "opc.tcp://localhost:48419/";

            using (var discoveryServer = new OpcDiscoveryServer(DiscoveryAddress))
            using (var server = new OpcServer(ServerAddress))
            {
                discoveryServer.Start();
                // Set before Start, so that starting the server registers it at the discovery
                // address.
                server.Configuration.ServerConfiguration.RegistrationEndpoint = new Opc.Ua.EndpointDescription(DiscoveryAddress);
                server.Start();

                using (var discovery = new OpcDiscoveryClient(DiscoveryAddress))
                {
                    Assert.Contains(discovery.DiscoverServers(), s => s.DiscoveryUrls.Contains(new Uri(ServerAddress)));

                    server.Stop();
                    // After Stop the server must no longer be listed, so stopping also unregisters
                    // it.
                    Assert.DoesNotContain(discovery.DiscoverServers(), s => s.DiscoveryUrls.Contains(new Uri(ServerAddress)));
                }

                discoveryServer.Stop();
            }
        }

        [Fact]
        public void DiscoveryServerAlsoListensOnTheBaseAddressesOfItsConfiguration()
        {
            const string DiscoveryAddress = "opc.tcp://localhost:48418/";
            const string ConfiguredAddress = "opc.tcp://localhost:48420/";

            using (var discoveryServer = new OpcDiscoveryServer(DiscoveryAddress))
            {
                // The extra base address is added before Start. The client below connects only
                // through 48420, not through the constructor's address.
                discoveryServer.Configuration.DiscoveryServerConfiguration.BaseAddresses.Add(ConfiguredAddress);
                discoveryServer.Start();

                using (var discovery = new OpcDiscoveryClient(ConfiguredAddress))
                {
                    Assert.Contains(discovery.DiscoverEndpoints(), e => e.Url == new Uri(ConfiguredAddress));
                }

                discoveryServer.Stop();
            }
        }

        [Fact]
        public void CertificateSavedAsPfxLoadsBackWithItsPrivateKey()
        {
            // A unique temp file name; the finally block deletes it whether or not the asserts
            // pass.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pfx");
            try
            {
                var certificate = OpcCertificateManager.CreateCertificate(new OpcCertificateSettings("DiscoveryTests"));
                OpcCertificateManager.SaveCertificate(path, certificate);

                var loaded = OpcCertificateManager.LoadCertificate(path);
                Assert.Equal(certificate.Thumbprint, loaded.Thumbprint);
                // A matching thumbprint shows it is the same certificate, and HasPrivateKey shows
                // the PFX kept its private key.
                Assert.True(loaded.HasPrivateKey);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
