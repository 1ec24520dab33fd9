using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    [OpcDataType("Test.Shape", 2)]
    [OpcDataTypeEncoding("Test.Shape-Binary", 2)]
    public class TestShape
    {
        public string Kind { get; set; }

        public double Size { get; set; }
    }

    /// <summary>A node manager that publishes the shape data type and a variable of it.</summary>
    internal class ShapeNodeManager : OpcNodeManager
    {
        /// <summary>Uses the example's namespace: the process-wide namespace cache maps one index to one URI.</summary>
        public ShapeNodeManager()
            : base(Opc.DaldaNix.Example.ExampleNodeManager.Namespace)
        {
        }

        protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            var shapes = new OpcFolderNode(new OpcName("Shapes", this.DefaultNamespaceIndex));
            references.Add(shapes, OpcObjectTypes.ObjectsFolder);
            new OpcDataVariableNode<TestShape>(shapes, "Square", new TestShape { Kind = "square", Size = 2 });

            return new IOpcNode[] { shapes, new OpcDataTypeNode<TestShape>() };
        }
    }

    public class DataTypeTests
    {
        private const string Address = "opc.tcp://localhost:48017/";

        [Fact]
        public void ClientFindsAPublishedStructuredTypeByItsIdAndListsItsFields()
        {
            using (var server = new OpcServer(Address, new ShapeNodeManager()))
            using (var client = new OpcClient(Address))
            {
                server.Start();
                client.Connect();

                var typeId = OpcNodeId.Parse("ns=2;s=Test.Shape");
                Assert.Equal("TestShape", client.BrowseNode(typeId).Name.Value);

                var type = client.GetDataType(typeId);
                Assert.NotNull(type);
                Assert.Equal(new[] { "Kind", "Size" }, type.GetFields().Select(field => field.Name).ToArray());
                Assert.Equal(new[] { "TestShape", "Int32" }, new[] { client.GetDataTypes().First(t => t.TypeId == typeId).Name.Value, client.GetDataType(OpcDataTypes.Int32)?.Name.Value });
                Assert.Single(client.GetDataTypes(), t => t.TypeId == typeId);

                client.Disconnect();
                server.Stop();
            }
        }
    }
}
