using System;
using System.IO;
using System.Linq;
using Opc.DaldaNix.Client;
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
        public void CertificateSavedAsPfxLoadsBackWithItsPrivateKey()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pfx");
            try
            {
                var certificate = OpcCertificateManager.CreateCertificate(new OpcCertificateSettings("DiscoveryTests"));
                OpcCertificateManager.SaveCertificate(path, certificate);

                var loaded = OpcCertificateManager.LoadCertificate(path);
                Assert.Equal(certificate.Thumbprint, loaded.Thumbprint);
                Assert.True(loaded.HasPrivateKey);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
