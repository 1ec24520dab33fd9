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
            var streams = new List<MemoryStream>();
            var manager = new ExampleNodeManager();
            using (var server = new OpcServer(ExampleSettings.Address, manager))
            {
                server.Start();
                foreach (var exported in manager.ExportNodes())
                {
                    var stream = new MemoryStream();
                    exported.Save(stream);
                    streams.Add(new MemoryStream(stream.ToArray()));
                }
                server.Stop();
            }

            var nodeSets = streams.Select(OpcNodeSet.Load).ToArray();
            using (var server = new OpcServer(ExampleSettings.Address, new ImportingNodeManager(nodeSets)))
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();
                Assert.Equal(1200, client.ReadNode("ns=2;s=Machine/Speed").Value);
                Assert.Equal("Press 1", client.ReadNode("ns=2;s=Machine/Name").Value);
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
