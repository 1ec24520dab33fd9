/*
 * Starts the example server and drives it through OpcClient. The tests cover read, write, browse
 * and call on the machine's nodes, a byte string read through a stream, a data change after a
 * write, the request-validation hook, and the failures for a missing server and an unknown node.
 * The collection attribute keeps these tests from running in parallel with others of the same
 * collection, since each one starts a server on ExampleSettings.Address.
 */
using System;
using System.Linq;
using System.Threading;
using Opc.DaldaNix.Client;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    [Collection(ServerCollection.Name)]
    public class ClientTests
    {
        private const string Machine = "ns=2;s=Machine";
        private const string Speed = "ns=2;s=Machine/Speed";

        [Fact]
        public void ClientReadsWritesBrowsesAndCalls()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                client.Connect();
                Assert.Equal(OpcClientState.Connected, client.State);

                // Speed starts at 1200 in the example server, so the first read checks the initial
                // value and the second read checks the written 1500.
                Assert.Equal(1200, client.ReadNode(Speed).Value);
                Assert.True(client.WriteNode(Speed, 1500).IsGood);
                Assert.Equal(1500, client.ReadNode(Speed).Value);

                var names = client.BrowseNode(Machine).Children().Select(n => n.Name.ToString()).ToList();
                Assert.Contains("Speed", names);
                Assert.Contains("Add", names);

                // Calls Add on the Machine object with 2 and 3; the first output argument must be
                // their sum, 5.
                Assert.Equal(5, client.CallMethod(Machine, "ns=2;s=Machine/Add", 2, 3)[0]);

                client.Disconnect();
                Assert.Equal(OpcClientState.Disconnected, client.State);
                server.Stop();
            }
        }

        [Fact]
        public void ClientWritesTheValueGivenForANodeValue()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                client.Connect();

                // The typed node value wraps the Speed id, and 1600 written through it must show
                // up in a plain read of the same node.
                Assert.True(client.WriteNodeValue(new OpcNodeValue<int>(Speed), 1600).IsGood);
                Assert.Equal(1600, client.ReadNode(Speed).Value);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void NodeStreamReadsAByteStringValueInPiecesAndRewinds()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                client.Connect();

                // Data holds the bytes 1, 2 and 3. Reads of two bytes return 2 bytes, then 1, then
                // 0 at the end, and seeking to 0 starts over.
                using (var stream = new OpcNodeStream(client, Machine + "/Data"))
                {
                    var buffer = new byte[2];
                    Assert.Equal(2, stream.Read(buffer, 0, 2));
                    Assert.Equal(new byte[] { 1, 2 }, buffer);
                    Assert.Equal(1, stream.Read(buffer, 0, 2));
                    Assert.Equal(3, buffer[0]);
                    Assert.Equal(0, stream.Read(buffer, 0, 2));

                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    Assert.Equal(1, stream.ReadByte());
                }

                // past the start the value is read in ranges, here of one byte each
                using (var stream = new OpcNodeStream(client, Machine + "/Data"))
                {
                    stream.Seek(1, System.IO.SeekOrigin.Begin);
                    Assert.Equal(2, stream.ReadByte());
                    Assert.Equal(3, stream.ReadByte());
                    // ReadByte returns -1 once the offset has passed the third and last byte.
                    Assert.Equal(-1, stream.ReadByte());
                }

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ClientGetsADataChangeAfterAWrite()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            using (var changed = new ManualResetEventSlim())
            {
                client.Connect();
                // The handler ignores notifications of any other value, so only the write's 1700
                // sets the event.
                object received = null;
                client.SubscribeDataChange(Speed, (sender, e) =>
                {
                    if (Equals(e.Item.Value.Value, 1700))
                    {
                        received = e.Item.Value.Value;
                        changed.Set();
                    }
                });

                Assert.True(client.WriteNode(Speed, 1700).IsGood);
                // The wait lets the notification arrive asynchronously, and the test fails after
                // 10 seconds instead of hanging.
                Assert.True(changed.Wait(TimeSpan.FromSeconds(10)), "no data change notification within 10 s");
                Assert.Equal(1700, received);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ClientConnectsToAServerWhoseRequestValidationReadsTheServiceName()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                // Session requests reach the handler as requests known only by their header.
                var names = new System.Collections.Concurrent.ConcurrentQueue<string>();
                // Records each request's service name, or null when the request is not an
                // OpcServiceRequest. A concurrent queue is used because the handler runs inside
                // the server while the test reads the names.
                server.RequestValidating += (sender, e) => names.Enqueue((e.Request as Opc.DaldaNix.Services.OpcServiceRequest)?.ServiceName);

                client.Connect();
                Assert.Equal(OpcClientState.Connected, client.State);
                Assert.Equal(1200, client.ReadNode(Speed).Value);
                // The read must have passed validation under the service name "ReadNodes".
                Assert.Contains("ReadNodes", names);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ClientConnectingWhereNoServerRunsFails()
        {
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                // No server is started here, so Connect throws an OpcException with
                // BadNotConnected, and the state must not become Connected.
                var error = Assert.Throws<OpcException>(() => client.Connect());
                Assert.Equal(OpcStatusCode.BadNotConnected, error.Code);
                Assert.NotEqual(OpcClientState.Connected, client.State);
            }
        }

        [Fact]
        public void ClientReadOfAnUnknownNodeGivesBadNodeIdUnknown()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                client.Connect();
                // Reading a node that does not exist returns a result instead of throwing, and its
                // status code is BadNodeIdUnknown.
                Assert.Equal(OpcStatusCode.BadNodeIdUnknown, client.ReadNode("ns=2;s=Machine/Nothing").Status.Code);
                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ServiceResourcesAreFound()
        {
            // Each resource text equals its own property name. The lookups go through resource
            // classes in three different namespaces.
            Assert.Equal("BadNotWritable", Content.Core.Services.Generic.WriteNodes.OpcWriteNodesResources.BadNotWritable);
            Assert.Equal("BadNodeIdUnknown", Content.Core.Services.Specialized.SubscribeNodes.OpcSubscribeNodesResources.BadNodeIdUnknown);
            Assert.Equal("BadBrowseNameInvalid", Services.OpcAddNodesResources.BadBrowseNameInvalid);
        }
    }
}
