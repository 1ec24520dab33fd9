/*
 * Tests node sets. The example's nodes are exported and imported into a second server. Node types
 * are read with and without aliases. A node type model is walked against a browsed node. A node
 * set manager is created without extra sets, and a stream that is not a node set is refused.
 * ImportingNodeManager lets a server hold only what the given node sets describe.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Example;
using Opc.DaldaNix.Server;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    [Collection(ServerCollection.Name)]
    public class NodeSetTests
    {
        /// <summary>A node manager in the example's namespace that creates no nodes and imports the given node sets.</summary>
        private sealed class ImportingNodeManager : OpcNodeManager
        {
            /// <summary>
            /// Kept as given and handed back unchanged by ImportNodes.
            /// </summary>
            private readonly OpcNodeSet[] nodeSets;

            public ImportingNodeManager(params OpcNodeSet[] nodeSets)
                : base(ExampleNodeManager.Namespace)
            {
                this.nodeSets = nodeSets;
            }

            protected internal override IEnumerable<OpcNodeSet> ImportNodes() => this.nodeSets;
        }

        [Fact]
        public void ExportedNodeSetImportsIntoAnotherServer()
        {
            // The stream outlives the first server, so the saved set can be loaded after that
            // server has stopped.
            var stream = new MemoryStream();
            var manager = new ExampleNodeManager();
            using (var server = new OpcServer(ExampleSettings.Address, manager))
            {
                server.Start();
                // Export happens while the server runs, and the example is expected to yield
                // exactly one node set.
                manager.ExportNodes().Single().Save(stream);
                server.Stop();
            }

            // Save leaves the stream positioned at its end, so it is rewound to 0 before Load
            // reads it.
            stream.Position = 0;
            var nodeSet = OpcNodeSet.Load(stream);

            // A second server on the same address holds only the imported nodes. The checks below
            // prove that the hierarchy, the values 1200 and "Press 1", and the method's
            // InputArguments child all survived the round trip.
            using (var server = new OpcServer(ExampleSettings.Address, new ImportingNodeManager(nodeSet)))
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();
                Assert.Contains("ns=2;s=Machine", client.BrowseNode("i=85").Children().Select(n => n.NodeId.ToString()));
                Assert.Equal(1200, client.ReadNode("ns=2;s=Machine/Speed").Value);
                Assert.Equal("Press 1", client.ReadNode("ns=2;s=Machine/Name").Value);
                Assert.Contains("ns=2;s=Machine/Add/InputArguments", client.BrowseNode("ns=2;s=Machine/Add").Children().Select(n => n.NodeId.ToString()));
                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void NodeTypesListTheirReferencesWithAndWithoutAliases()
        {
            // {0} takes an aliases block or nothing. {1} takes the reference type as an alias name
            // or as a node id. The two texts are otherwise equal.
            const string nodeSet = "<UANodeSet xmlns='http://opcfoundation.org/UA/2011/03/UANodeSet.xsd'><NamespaceUris><Uri>urn:pumps</Uri></NamespaceUris>{0}"
                + "<UAObjectType NodeId='ns=1;i=1000' BrowseName='1:PumpType'><DisplayName>PumpType</DisplayName>"
                + "<References><Reference ReferenceType='{1}' IsForward='false'>i=58</Reference></References></UAObjectType></UANodeSet>";

            foreach (var text in new[] { string.Format(nodeSet, "<Aliases><Alias Alias='HasSubtype'>i=45</Alias></Aliases>", "HasSubtype"), string.Format(nodeSet, "", "i=45") })
            {
                // Both forms must yield one type with one reference, with the alias resolved to
                // i=45 and the target i=58.
                var reference = Assert.Single(Assert.Single(OpcNodeSet.Parse(text).GetNodeTypes()).References());
                Assert.Equal(OpcNodeId.Parse("i=45"), reference.TypeId);
                Assert.Equal(OpcNodeId.Parse("i=58"), reference.TargetNodeId);
            }
        }

        [Fact]
        public void ARecursiveCreateIfGivesThePredicateTheWholePath()
        {
            var nodeType = OpcNodeSet.Parse("<UANodeSet xmlns='http://opcfoundation.org/UA/2011/03/UANodeSet.xsd'><NamespaceUris><Uri>urn:pumps</Uri></NamespaceUris>"
                + "<UAObjectType NodeId='ns=1;i=1000' BrowseName='1:PumpType'><DisplayName>PumpType</DisplayName>"
                + "<References><Reference ReferenceType='i=45' IsForward='false'>i=58</Reference></References></UAObjectType></UANodeSet>").GetNodeTypes().Single();

            using (var server = new OpcServer(ExampleSettings.Address, new ExampleNodeManager()))
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();
                var paths = new List<string>();
                // The PumpType model is matched against the browsed Machine. With true as the
                // second argument, the predicate is also given nested paths, joined here with "/".
                // So "Add/InputArguments" must appear with its parent's name.
                OpcNodeModel.Of(nodeType).CreateLike(client.BrowseNode("ns=2;s=Machine"))
                    .CreateIf(path => { paths.Add(string.Join("/", path.Select(name => name.Value))); return true; }, true);
                Assert.Contains("Add/InputArguments", paths);
                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void NodeSetManagerIsCreatedFromANodeSetWithoutAdditionalNodeSets()
        {
            var nodeSet = OpcNodeSet.Parse("<UANodeSet xmlns='http://opcfoundation.org/UA/2011/03/UANodeSet.xsd'><NamespaceUris><Uri>urn:pumps</Uri></NamespaceUris></UANodeSet>");

            // The cast chooses the overload that takes a sequence of additional node sets. Passing
            // null gives no extras.
            var manager = OpcNodeSetManager.Create(nodeSet, (IEnumerable<OpcNodeSet>)null);

            // ImportNodes must hand back exactly the one given set, compared element by element.
            Assert.Equal(new[] { nodeSet }, manager.ImportNodes());
        }

        [Fact]
        public void LoadRejectsAStreamThatIsNoNodeSet()
        {
            // The XML is well formed, but its root is not a UANodeSet. Any exception type counts
            // as a refusal.
            var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<NotANodeSet />"));
            Assert.ThrowsAny<System.Exception>(() => OpcNodeSet.Load(stream));
        }
    }
}
