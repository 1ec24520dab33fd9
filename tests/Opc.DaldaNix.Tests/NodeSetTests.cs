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
            var stream = new MemoryStream();
            var manager = new ExampleNodeManager();
            using (var server = new OpcServer(ExampleSettings.Address, manager))
            {
                server.Start();
                manager.ExportNodes().Single().Save(stream);
                server.Stop();
            }

            stream.Position = 0;
            var nodeSet = OpcNodeSet.Load(stream);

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
        public void LoadRejectsAStreamThatIsNoNodeSet()
        {
            var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<NotANodeSet />"));
            Assert.ThrowsAny<System.Exception>(() => OpcNodeSet.Load(stream));
        }
    }
}
