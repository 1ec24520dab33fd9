/*
 * Tests reading and changing variable history through a client connected to a running server.
 * TankNodeManager creates a "Level" variable under a "Tank" folder and fills its historian with
 * 10, 20 and 30, one minute apart from Start. TwoTanksNodeManager creates "Level" and "Flow"
 * variables whose histories of 1 and 2 start an hour apart. Each manager answers history requests
 * through RetrieveNodeHistoryProvider, which hands out a historian only for nodes that have one.
 * The test class sits in the shared server collection, so its tests run one after another rather
 * than in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;
using Opc.DaldaNix.Services;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    /// <summary>A node manager with one variable whose values a historian keeps.</summary>
    internal class TankNodeManager : OpcNodeManager
    {
        /// <summary>
        /// Fixed UTC base time for all recorded values. Tests build their read ranges from it, so
        /// stored timestamps and ranges stay in step.
        /// </summary>
        public static readonly DateTime Start = new DateTime(2026, 1, 1, 8, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Set only by CreateNodes; before that, both this field and Historian are null.
        /// </summary>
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
            // i = 0, 1, 2 gives 10 at Start, 20 at Start + 1 min and 30 at Start + 2 min. The last
            // matches the variable's initial value of 30.
            for (var i = 0; i < 3; i++)
                this.historian.History.Add(new OpcHistoryValue(10 * (i + 1), Start.AddMinutes(i)));

            return new IOpcNode[] { tank };
        }

        public OpcNodeHistorian Historian => this.historian;

        protected override IOpcNodeHistoryProvider RetrieveNodeHistoryProvider(IOpcNode node)
        {
            // Any other node, such as the "Tank" folder, gets null, which
            // HistoryReadOfANodeWithoutHistoryGivesItsBadStatus sees as BadNotSupported.
            return node == this.historian.Node ? this.historian : null;
        }
    }

    /// <summary>A node manager with two variables whose historians start an hour apart.</summary>
    internal class TwoTanksNodeManager : OpcNodeManager
    {
        /// <summary>
        /// One historian per variable, in creation order, searched by RetrieveNodeHistoryProvider.
        /// </summary>
        private readonly List<OpcNodeHistorian> historians = new List<OpcNodeHistorian>();

        public TwoTanksNodeManager()
            : base(Opc.DaldaNix.Example.ExampleNodeManager.Namespace)
        {
        }

        protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            var tank = new OpcFolderNode(new OpcName("Tank", this.DefaultNamespaceIndex));
            references.Add(tank, OpcObjectTypes.ObjectsFolder);

            // Level values sit at Start and Start + 1 min, Flow values at Start + 1 h and Start +
            // 1 h 1 min; both hold 1 then 2.
            foreach (var (name, start) in new[] { ("Level", TankNodeManager.Start), ("Flow", TankNodeManager.Start.AddHours(1)) })
            {
                var historian = new OpcNodeHistorian(this, new OpcDataVariableNode<int>(tank, name, 0));
                for (var i = 0; i < 2; i++)
                    historian.History.Add(new OpcHistoryValue(i + 1, start.AddMinutes(i)));
                this.historians.Add(historian);
            }

            return new IOpcNode[] { tank };
        }

        protected override IOpcNodeHistoryProvider RetrieveNodeHistoryProvider(IOpcNode node)
        {
            // FirstOrDefault returns null for any node without a historian, the same answer
            // TankNodeManager gives.
            return this.historians.FirstOrDefault(h => h.Node == node);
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

                // The one-hour range from Start covers all three stored values.
                var values = client.ReadNodeHistory(TankNodeManager.Start, TankNodeManager.Start.AddHours(1), "ns=2;s=Tank/Level").ToList();

                Assert.Equal(new object[] { 10, 20, 30 }, values.Select(v => v.Value).ToArray());
                // values[1] is the second entry, recorded one minute after Start.
                Assert.Equal(TankNodeManager.Start.AddMinutes(1), values[1].SourceTimestamp);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ClientCreatesReplacesAndDeletesHistoryOfTheNodeManager()
        {
            const string address = "opc.tcp://localhost:48122/";
            const string level = "ns=2;s=Tank/Level";
            var start = TankNodeManager.Start;
            // Kept in a local so the test can later switch its historian to record values the
            // client writes.
            var manager = new TankNodeManager();
            using (var server = new OpcServer(address, manager))
            using (var client = new OpcClient(address))
            {
                server.Start();
                client.Connect();
                Func<object[]> values = () => client.ReadNodeHistory(start, start.AddHours(1), level).Select(v => v.Value).ToArray();

                // 40 at Start + 3 min is a new timestamp, so it is inserted after 30.
                Assert.Equal(OpcStatusCode.GoodEntryInserted, client.CreateNodeHistory(new OpcCreateNodeHistory(level, new OpcValue(40, start.AddMinutes(3))))[0].Code);
                Assert.Equal(new object[] { 10, 20, 30, 40 }, values());

                // Start + 1 min already holds 20, so 25 replaces it instead of adding an entry.
                Assert.Equal(OpcStatusCode.GoodEntryReplaced, client.ReplaceNodeHistory(level, new OpcValue(25, start.AddMinutes(1))).Code);
                Assert.Equal(new object[] { 10, 25, 30, 40 }, values());

                // a range of two values; the batch result is indexed by the id the caller passed
                var deleted = client.DeleteNodesHistory(new OpcDeleteNodeHistory(level, start.AddMinutes(1), start.AddSeconds(150)))[level];
                // The range from Start + 1 min to Start + 150 s covers the entries at 1 and 2
                // minutes (25 and 30). Two Good statuses come back, and only 10 and 40 remain.
                Assert.Equal(new[] { OpcStatusCode.Good, OpcStatusCode.Good }, deleted.Select(s => s.Code).ToArray());
                Assert.Equal(new object[] { 10, 40 }, values());

                // the modifications, recorded now for values of the morning, in the order of the values' timestamps
                var modified = client.ReadNodeHistoryModified(start, DateTime.UtcNow.AddHours(1), level);
                // Start + 1 min shows both the deletion of 25 and the earlier replacement of 20.
                // The deletion of 30 at 2 min and the creation of 40 at 3 min follow.
                Assert.Equal(new object[] { 25, 20, 30, 40 }, modified.Select(v => v.Value).ToArray());
                Assert.Equal(new[] { OpcHistoryModificationType.Delete, OpcHistoryModificationType.Replace, OpcHistoryModificationType.Delete, OpcHistoryModificationType.Create }, modified.Select(v => v.ModificationInfo.Type).ToArray());

                // a value the client writes is archived
                manager.Historian.AutoUpdateHistory = true;
                client.WriteNode(level, 50);
                // The range reaches a minute past the current time, wide enough to include a value
                // archived when the write happens; that value is the last entry returned.
                Assert.Equal(50, client.ReadNodeHistory(start, DateTime.UtcNow.AddMinutes(1), level).Last().Value);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void EachRejectedHistoryCommandOnTheSameNodeGivesItsStatus()
        {
            const string address = "opc.tcp://localhost:48128/";
            const string missing = "ns=2;s=Tank/Missing";
            var start = TankNodeManager.Start;
            using (var server = new OpcServer(address, new TankNodeManager()))
            using (var client = new OpcClient(address))
            {
                server.Start();
                client.Connect();

                // two commands on one node, each rejected as a whole: one status for each
                var statuses = client.DeleteNodesHistory(
                    new OpcDeleteNodeHistory(missing, start, start.AddMinutes(1)),
                    new OpcDeleteNodeHistory(missing, start.AddMinutes(2), start.AddMinutes(3)))[missing];
                // Each rejected command keeps its own entry under the node id, so two commands
                // give two BadNodeIdUnknown statuses rather than one.
                Assert.Equal(new[] { OpcStatusCode.BadNodeIdUnknown, OpcStatusCode.BadNodeIdUnknown }, statuses.Select(s => s.Code).ToArray());

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ClientPagesThroughHistoryTwoValuesAtATime()
        {
            const string address = "opc.tcp://localhost:48123/";
            using (var server = new OpcServer(address, new TankNodeManager()))
            using (var client = new OpcClient(address))
            {
                server.Start();
                client.Connect();

                var pages = new List<object[]>();
                // 2 is the number of values per page, so the three stored values come back as a
                // page of two and then a page of one.
                using (var navigator = client.ReadNodeHistory(TankNodeManager.Start, TankNodeManager.Start.AddHours(1), 2, "ns=2;s=Tank/Level"))
                {
                    // The do-while records the current page before asking for the next, so the
                    // first page is never skipped; MoveNextPage returning false ends the loop.
                    do
                        pages.Add(navigator.CurrentPage.Select(v => v.Value).ToArray());
                    while (navigator.MoveNextPage());
                }

                Assert.Equal(new[] { new object[] { 10, 20 }, new object[] { 30 } }, pages);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void NavigatorOverARangeWithoutValuesGivesNoValuesForItsNode()
        {
            const string address = "opc.tcp://localhost:48128/";
            using (var server = new OpcServer(address, new TankNodeManager()))
            using (var client = new OpcClient(address))
            {
                server.Start();
                client.Connect();

                // The range five to six hours after Start holds no values. The navigator still has
                // an entry for the node, and that entry is empty.
                using (var navigator = client.ReadNodeHistory(TankNodeManager.Start.AddHours(5), TankNodeManager.Start.AddHours(6), 2, "ns=2;s=Tank/Level"))
                    Assert.Empty(navigator["ns=2;s=Tank/Level"]);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void HistoryOfTwoNodesWithoutATimeRangeStartsAtTheEarliestValueOfEither()
        {
            const string address = "opc.tcp://localhost:48129/";
            using (var server = new OpcServer(address, new TwoTanksNodeManager()))
            using (var client = new OpcClient(address))
            {
                server.Start();
                client.Connect();

                // No start or end time is given, and 10 is the number of values per node. The read
                // begins at the earlier of the two histories, so Level's values at Start are
                // returned along with Flow's values an hour later.
                using (var navigator = client.ReadNodesHistory(10, "ns=2;s=Tank/Level", "ns=2;s=Tank/Flow"))
                {
                    Assert.Equal(new object[] { 1, 2 }, navigator["ns=2;s=Tank/Level"].Select(v => v.Value).ToArray());
                    Assert.Equal(new object[] { 1, 2 }, navigator["ns=2;s=Tank/Flow"].Select(v => v.Value).ToArray());
                }

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void HistoryReadOfANodeWithoutHistoryGivesItsBadStatus()
        {
            const string address = "opc.tcp://localhost:48124/";
            using (var server = new OpcServer(address, new TankNodeManager()))
            using (var client = new OpcClient(address))
            {
                server.Start();
                client.Connect();

                var error = Assert.Throws<OpcException>(() => client.ReadNodeHistory(TankNodeManager.Start, TankNodeManager.Start.AddHours(1), "ns=2;s=Tank"));
                // The missing provider surfaces as an exception from the call itself, carrying the
                // status code.
                Assert.Equal(OpcStatusCode.BadNotSupported, error.Code);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ServerShowsTheAggregatesOfAProcessedReadToItsHandlers()
        {
            const string address = "opc.tcp://localhost:48127/";
            using (var server = new OpcServer(address, new TankNodeManager()))
            using (var client = new OpcClient(address))
            {
                var aggregates = new List<string>();
                // The handler is attached before Start and records the aggregate ids of each
                // processed history read. Any other request falls through the pattern match and
                // adds nothing.
                server.RequestValidating += (sender, e) =>
                {
                    if ((e.Request as OpcReadNodesHistoryRequest)?.Details is OpcReadNodeHistoryProcessedDetails details)
                        aggregates.AddRange(details.AggregateTypes.Select(id => id.ToString()));
                };
                server.Start();
                client.Connect();

                // The range is three minutes and 60000 is the processing interval in milliseconds,
                // giving three intervals and hence three values.
                var values = client.ReadNodeHistoryProcessed(TankNodeManager.Start, TankNodeManager.Start.AddMinutes(3), OpcAggregateType.Average, 60000, "ns=2;s=Tank/Level");

                Assert.Equal(3, values.Count());
                Assert.Equal(new[] { "i=2342" }, aggregates); // the Average aggregate function

                client.Disconnect();
                server.Stop();
            }
        }
    }
}
