/*
 * Runs the gateway process and checks that it is alive. It starts one server with a user name and
 * password, and confirms that a second start is refused while that server runs. It then stops the
 * server and disposes the gateway, after which the process no longer counts as alive.
 */
using System;
using System.IO;
using Opc.DaldaNix.Server.Classic;
using Opc.Ua;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    public class GatewayTests
    {
        /// <summary>The stand-in gateway (stubs/OpcGateway), copied beside the tests.</summary>
        private static readonly string GatewayPath = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "opc-gateway.py");

        [Fact]
        public void GatewayStartsOneServerAndStopsIt()
        {
            using (var gateway = new OpcGatewayProcess(GatewayPath))
            {
                gateway.Open();
                Assert.True(gateway.IsAlive);

                gateway.StartServer("opc.tcp://localhost:48190/", ("operator", "secret"), new TransportQuotas());
                var refused = Assert.Throws<InvalidOperationException>(
                    () => gateway.StartServer("opc.tcp://localhost:48191/", null, new TransportQuotas()));
                Assert.Contains("already started", refused.Message);

                gateway.StopServer();
                // Disposed explicitly so IsAlive can be checked before the using block ends; the
                // using disposes it again at its close.
                gateway.Dispose();
                Assert.False(gateway.IsAlive);
            }
        }
    }
}
