using System;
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
    }
}
