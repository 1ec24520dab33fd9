/*
 * Exercises a client's node management services against a running server. A data variable is
 * added, read, browsed and deleted. An analog item gets its engineering range. A reference type is
 * given by namespace URI, and a missing node is deleted. Each test starts its own server on the
 * example's shared address and connects a client. It then disconnects before stopping the server.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Example;
using Opc.DaldaNix.Server;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    [Collection(ServerCollection.Name)]
    public class NodeManagementTests
    {
        /// <summary>
        /// Machine is an existing node in namespace index 2. Added is the path of the child that
        /// the first test creates beneath it.
        /// </summary>
        private const string Machine = "ns=2;s=Machine";
        private const string Added = "ns=2;s=Machine/Pressure";

        /// <summary>The example's nodes and a reference type "Feeds" (i=5000) of the example's namespace, imported from a node set.</summary>
        private sealed class FeedsNodeManager : ExampleNodeManager
        {
            /// <summary>
            /// The node set declares the example's own namespace URI, so its ns=1 maps to whatever
            /// index the server gives that URI. The inverse i=45 reference places Feeds beneath
            /// i=33.
            /// </summary>
            protected internal override IEnumerable<OpcNodeSet> ImportNodes() => new[] { OpcNodeSet.Parse(
                "<UANodeSet xmlns='http://opcfoundation.org/UA/2011/03/UANodeSet.xsd'><NamespaceUris><Uri>" + Namespace + "</Uri></NamespaceUris>"
                + "<UAReferenceType NodeId='ns=1;i=5000' BrowseName='1:Feeds'><DisplayName>Feeds</DisplayName>"
                + "<References><Reference ReferenceType='i=45' IsForward='false'>i=33</Reference></References></UAReferenceType></UANodeSet>") };
        }

        [Fact]
        public void ClientAddsReadsAndDeletesANode()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                client.Connect();

                // The command carries the browse name, the new id, the parent id and the initial
                // value 4.5. Description is printed only when the add is not good.
                var added = client.AddNode(new OpcAddDataVariableNode(new OpcName("Pressure", 2), OpcNodeId.Parse(Added), OpcNodeId.Parse(Machine), 4.5));
                Assert.True(added.IsGood, added.Description?.ToString());
                Assert.Equal(OpcNodeId.Parse(Added), added.NodeId);
                Assert.Equal(4.5, client.ReadNode(Added).Value);
                Assert.Contains(Added, client.BrowseNode(Machine).Children().Select(n => n.NodeId.ToString()));

                // After the delete, reading the id must be bad and browsing Machine must not list
                // it. So both the node and its link from the parent go away.
                Assert.True(client.DeleteNode(OpcNodeId.Parse(Added)).IsGood);
                Assert.True(client.ReadNode(Added).Status.IsBad);
                Assert.DoesNotContain(Added, client.BrowseNode(Machine).Children().Select(n => n.NodeId.ToString()));

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void AnAddedAnalogItemGetsTheRangeItsCommandCarries()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                client.Connect();

                var command = new OpcAddAnalogItemNode(new OpcName("Flow", 2), OpcNodeId.Parse(Machine + "/Flow"), OpcNodeId.Parse(Machine), 3.5);
                // The range is built with 100 then 10, and the EURange child is expected to read
                // back Low 10 and High 100.
                command.EngineeringUnitRange = new OpcValueRange(100, 10);
                Assert.True(client.AddNode(command).IsGood);

                // The range is a child property named EURange under the new item, and it arrives
                // as the stack's Range type.
                var range = Assert.IsType<Opc.Ua.Range>(client.ReadNode(Machine + "/Flow/EURange").Value);
                Assert.Equal((10.0, 100.0), (range.Low, range.High));

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ACustomReferenceTypeGivenByNamespaceUriIsResolved()
        {
            using (var server = new OpcServer(ExampleSettings.Address, new FeedsNodeManager()))
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();
                // "nsu=" names the namespace by URI, so this id resolves through the server's
                // namespace table to the index where FeedsNodeManager imported i=5000.
                var feeds = OpcNodeId.Parse("nsu=" + ExampleNodeManager.Namespace + ";i=5000");
                var speed = OpcNodeId.Parse(Machine + "/Speed");
                var temperature = OpcNodeId.Parse(Machine + "/Temperature");

                // This overload takes feeds as the type of the reference that links Pump to
                // Machine. The add succeeds only if the server knows that custom type.
                Assert.True(client.AddNode(new OpcAddDataVariableNode(new OpcName("Pump", 2), OpcNodeId.Parse(Machine + "/Pump"), OpcNodeId.Parse(Machine), feeds, 1.5)).IsGood);
                // A feeds reference is added from Speed to Temperature, then deleted with the same
                // source, target, direction and type.
                Assert.True(client.AddReference(speed, temperature, OpcNodeCategory.Variable, OpcReferenceDirection.ParentToChild, feeds).IsGood);
                Assert.True(client.DeleteReference(new OpcDeleteReference(speed, temperature, OpcReferenceDirection.ParentToChild, feeds)).IsGood);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ClientCannotDeleteANodeThatIsNotThere()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                client.Connect();
                // The server does not have this id, so deleting it must answer with a bad status
                // rather than throw.
                Assert.True(client.DeleteNode(OpcNodeId.Parse("ns=2;s=Machine/Missing")).IsBad);
                client.Disconnect();
                server.Stop();
            }
        }
    }
}
