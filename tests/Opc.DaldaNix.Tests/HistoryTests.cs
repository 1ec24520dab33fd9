using System;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    /// <summary>A node manager with one variable whose values a historian keeps.</summary>
    internal class TankNodeManager : OpcNodeManager
    {
        public static readonly DateTime Start = new DateTime(2026, 1, 1, 8, 0, 0, DateTimeKind.Utc);
        private OpcNodeHistorian historian;

        public TankNodeManager()
            : base(Opc.DaldaNix.Example.ExampleNodeManager.Namespace)
        {
        }

        protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            var tank = new OpcFolderNode(new OpcName("Tank", this.DefaultNamespaceIndex));
            references.Add(tank, OpcObjectTypes.ObjectsFolder);

            var level = new OpcDataVariableNode<int>(tank, "Level", 30);
            this.historian = new OpcNodeHistorian(this, level);
            for (var i = 0; i < 3; i++)
                this.historian.History.Add(new OpcHistoryValue(10 * (i + 1), Start.AddMinutes(i)));

            return new IOpcNode[] { tank };
        }

        protected override IOpcNodeHistoryProvider RetrieveNodeHistoryProvider(IOpcNode node)
        {
            return node == this.historian.Node ? this.historian : null;
        }
    }

    [Collection(ServerCollection.Name)]
    public class HistoryTests
    {
        [Fact]
        public void ClientReadsTheValuesTheServerRecorded()
        {
            using (var server = new OpcServer(ExampleSettings.Address, new TankNodeManager()))
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();

                var values = client.ReadNodeHistory(TankNodeManager.Start, TankNodeManager.Start.AddHours(1), "ns=2;s=Tank/Level").ToList();

                Assert.Equal(new object[] { 10, 20, 30 }, values.Select(v => v.Value).ToArray());
                Assert.Equal(TankNodeManager.Start.AddMinutes(1), values[1].SourceTimestamp);

                client.Disconnect();
                server.Stop();
            }
        }
    }
}
