/*
 * Tests the LabView client wrapper, loaded through the extern alias LabView, against the example
 * server started by ExampleSettings.StartServer. Connect builds a wrapper for the example address
 * and connects it, which every test but the last relies on. Each test then reads, writes, browses
 * or calls under the "Machine" folder and disconnects. The typed calls report through an out
 * status that each call overwrites, so a check of status applies only to the call just before it.
 * The class shares the server collection, so these tests do not run in parallel with the other
 * server tests.
 */
extern alias LabView;

using System.Linq;
using Xunit;
using LabViewClient = LabView::Opc.DaldaNix.Client.LabView.OpcClient;
using LabViewStatus = LabView::Opc.DaldaNix.Client.LabView.OpcStatus;

namespace Opc.DaldaNix.Tests
{
    [Collection(ServerCollection.Name)]
    public class LabViewClientTests
    {
        /// <summary>
        /// Prefix for node ids of the variables under the "Machine" folder; a variable's name is
        /// appended directly after the slash.
        /// </summary>
        private const string Machine = "ns=2;s=Machine/";

        private static LabViewClient Connect()
        {
            var client = new LabViewClient { ServerAddress = ExampleSettings.Address };
            client.Connect();
            return client;
        }

        [Fact]
        public void WrapperReadsAndWritesEachKindTyped()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = Connect())
            {
                LabViewStatus status;

                // Each kind follows the same pattern of read, write and read back, so a read
                // returning the written value shows the write reached the server.
                Assert.True(client.ReadBoolean(Machine + "IsRunning", out status));
                client.WriteBoolean(Machine + "IsRunning", false, out status);
                Assert.True(status.IsGood);
                Assert.False(client.ReadBoolean(Machine + "IsRunning", out status));

                Assert.Equal(1200, client.ReadInt32(Machine + "Speed", out status));
                client.WriteInt32(Machine + "Speed", 900, out status);
                Assert.Equal(900, client.ReadInt32(Machine + "Speed", out status));

                Assert.Equal(21.5, client.ReadDouble(Machine + "Temperature", out status));
                client.WriteDouble(Machine + "Temperature", 22.25, out status);
                Assert.Equal(22.25, client.ReadDouble(Machine + "Temperature", out status));

                Assert.Equal("Press 1", client.ReadString(Machine + "Name", out status));
                client.WriteString(Machine + "Name", "Press 2", out status);
                Assert.Equal("Press 2", client.ReadString(Machine + "Name", out status));

                Assert.Equal(new[] { 1, 2, 3 }, client.ReadInt32Array(Machine + "Counters", out status));
                // Writing two elements over three replaces the whole value, and the read returns
                // the new length.
                client.WriteInt32Array(Machine + "Counters", new[] { 4, 5 }, out status);
                Assert.Equal(new[] { 4, 5 }, client.ReadInt32Array(Machine + "Counters", out status));

                Assert.Equal(new[] { 0.5, 1.5 }, client.ReadDoubleArray(Machine + "Setpoints", out status));
                client.WriteDoubleArray(Machine + "Setpoints", new[] { 2.5 }, out status);
                Assert.Equal(new[] { 2.5 }, client.ReadDoubleArray(Machine + "Setpoints", out status));
                Assert.True(status.IsGood);

                Assert.Equal(new byte[] { 1, 2, 3 }, client.ReadByteArray(Machine + "Data", out status));
                client.WriteByteArray(Machine + "Data", new byte[] { 9 }, out status);
                Assert.Equal(new byte[] { 9 }, client.ReadByteArray(Machine + "Data", out status));

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void WrapperReadsNodesAsJsonText()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = Connect())
            {
                LabViewStatus status;
                // The array comes back as a JSON array and the number as plain digits, while the
                // string value comes back without quotes.
                Assert.Equal("[1,2,3]", client.ReadNodeAsString(Machine + "Counters", out status));
                Assert.True(status.IsGood);
                Assert.Equal("Press 1", client.ReadNodeAsString(Machine + "Name", out status));
                Assert.Equal("1200", client.ReadNodeAsString(Machine + "Speed", out status));

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void WrapperBrowsesTranslatesAndCalls()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = Connect())
            {
                var children = client.BrowseChildNodes("ns=2;s=Machine");
                Assert.Contains(children, n => n.NodeId == "ns=2;s=Machine/Speed" && n.Name.EndsWith("Speed"));
                // Only children whose ids start with the folder's prefix are counted, and there
                // must be exactly eight.
                Assert.Equal(8, children.Count(n => n.NodeId.StartsWith("ns=2;s=Machine/")));

                // TranslatePath follows the browse name "Speed" from the folder and returns the
                // target's id as a string.
                Assert.Equal("ns=2;s=Machine/Speed", client.TranslatePath("ns=2;s=Machine", new[] { "Speed" }));

                // The first argument is the object that owns the method, and index 0 is the first
                // output: 2 + 3 = 5.
                Assert.Equal(5, client.CallMethod("ns=2;s=Machine", "ns=2;s=Machine/Add", new object[] { 2, 3 })[0]);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void WrapperGivesABadStatusForAnUnknownNode()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = Connect())
            {
                // ReadNode does not throw for an unknown node; it reports the failure in the
                // returned value's status, whose Code is compared as a raw uint.
                var value = client.ReadNode(Machine + "Nothing");
                Assert.True(value.Status.IsBad);
                Assert.Equal((uint)OpcStatusCode.BadNodeIdUnknown, value.Status.Code);

                LabViewStatus status;
                // The typed read instead throws, and with BadTypeMismatch rather than
                // BadNodeIdUnknown.
                var error = Assert.Throws<OpcException>(() => client.ReadInt32(Machine + "Nothing", out status));
                Assert.Equal(OpcStatusCode.BadTypeMismatch, error.Code);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void WrapperConnectWhereNoServerRunsThrows()
        {
            // No server is started here, so Connect fails with an OpcException carrying
            // BadNotConnected.
            using (var client = new LabViewClient { ServerAddress = ExampleSettings.Address })
            {
                var error = Assert.Throws<OpcException>(() => client.Connect());
                Assert.Equal(OpcStatusCode.BadNotConnected, error.Code);
            }
        }
    }
}
