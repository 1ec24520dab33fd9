/*
 * Two node managers publish a Machine folder as an event notifier: one reports a plain event, the
 * other raises an alarm condition. The tests check that a client subscribed to the folder receives
 * the events, and that filtered subscriptions drop events whose severity lies outside the where
 * clause. They also check that acknowledging an alarm from the client changes its state on the
 * server. Events arrive asynchronously, so each test collects them in a wait handle or blocking
 * collection and waits with timeouts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    /// <summary>A node manager whose machine folder is an event notifier with one event node on it.</summary>
    internal class EventNodeManager : OpcNodeManager
    {
        /// <summary>
        /// Held in fields because CreateNodes builds them and ReportOverheat later reports through
        /// them; calling ReportOverheat before the server has created the nodes finds them null.
        /// </summary>
        private OpcFolderNode machine;
        private OpcEventNode overheat;

        /// <summary>Uses the example's namespace: the process-wide namespace cache maps one index to one URI.</summary>
        public EventNodeManager()
            : base(Opc.DaldaNix.Example.ExampleNodeManager.Namespace)
        {
        }

        protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            machine = new OpcFolderNode(new OpcName("Machine", this.DefaultNamespaceIndex));
            references.Add(machine, OpcObjectTypes.ObjectsFolder);

            overheat = new OpcEventNode(machine, "Overheat");
            // The event node becomes a notifier of the folder, and the folder is registered as a
            // notifier node of the manager. Together these let events reported from the folder
            // reach subscribers of ns=2;s=Machine.
            machine.AddNotifier(this.SystemContext, overheat);
            this.AddNotifierNode(machine);

            return new IOpcNode[] { machine };
        }

        public void ReportOverheat(string message, OpcEventSeverity severity)
        {
            // The single event node gets new Message and Severity values before each report, so
            // successive reports reuse it.
            overheat.Message = message;
            overheat.Severity = severity;
            overheat.ReportEventFrom(this.SystemContext, machine);
        }
    }

    /// <summary>A node manager whose machine folder reports the conditions of an alarm.</summary>
    internal class AlarmNodeManager : OpcNodeManager
    {
        private OpcFolderNode machine;

        public AlarmNodeManager()
            : base(Opc.DaldaNix.Example.ExampleNodeManager.Namespace)
        {
        }

        /// <summary>
        /// Public so the test can check the server-side acknowledged state after the client
        /// acknowledges.
        /// </summary>
        public OpcAlarmConditionNode Alarm { get; private set; }

        protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            machine = new OpcFolderNode(new OpcName("Machine", this.DefaultNamespaceIndex));
            references.Add(machine, OpcObjectTypes.ObjectsFolder);

            Alarm = new OpcAlarmConditionNode(machine, "Overheat");
            machine.AddNotifier(this.SystemContext, Alarm);
            this.AddNotifierNode(machine);

            return new IOpcNode[] { machine };
        }

        public void RaiseAlarm(string message)
        {
            Alarm.AutoReportChanges = true;
            Alarm.Message = message;
            // Active and not acknowledged is the state the test expects in the first condition it
            // takes.
            Alarm.ChangeIsActive(this.SystemContext, true);
            Alarm.ChangeIsAcked(this.SystemContext, false);
            Alarm.ReportEventFrom(this.SystemContext, machine);
        }
    }

    [Collection(ServerCollection.Name)]
    public class EventTests
    {
        [Fact]
        public void ClientReceivesAnEventTheServerReports()
        {
            var manager = new EventNodeManager();
            using (var server = new OpcServer(ExampleSettings.Address, manager))
            using (var client = new OpcClient(ExampleSettings.Address))
            using (var received = new ManualResetEventSlim())
            {
                server.Start();
                client.Connect();

                OpcEvent reported = null;
                client.SubscribeEvent("ns=2;s=Machine", (sender, e) =>
                {
                    reported = e.Event;
                    received.Set();
                });

                manager.ReportOverheat("Too hot", (OpcEventSeverity)750);
                Assert.True(received.Wait(TimeSpan.FromSeconds(10)), "no event within 10 s");
                // The event's own Message/Severity look their field names up by hidden string ids,
                // so the fields are read here by their standard browse names.
                Assert.Equal("Too hot", reported.DataStore.Get<OpcText>("Message")?.ToString());
                Assert.Equal((ushort)750, reported.DataStore.Get<ushort>("Severity"));
                // SourceName comes from the folder the event was reported from.
                Assert.Equal("Machine", reported.DataStore.Get<string>("SourceName"));

                client.Disconnect();
                server.Stop();
            }
        }

        /// <summary>
        /// Subscribes the machine's events with the filter made from the client and the Severity operand,
        /// then hands the node manager and the events received on to the check.
        /// </summary>
        private static void SubscribeFiltered(Func<OpcClient, OpcSimpleAttributeOperand, OpcEventFilter> createFilter, Action<EventNodeManager, System.Collections.Concurrent.BlockingCollection<OpcEvent>> check)
        {
            var manager = new EventNodeManager();
            using (var server = new OpcServer(ExampleSettings.Address, manager))
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();

                // The operand selects the Severity field of the base event type, and comparing it
                // with operators such as >= builds a where clause element.
                var severity = new OpcSimpleAttributeOperand(OpcEventTypes.Event, "Severity");
                var events = new System.Collections.Concurrent.BlockingCollection<OpcEvent>();
                // This overload takes the caller's filter, so only events its where clause admits,
                // carrying the fields it selects, reach the blocking collection.
                client.SubscribeEvent("ns=2;s=Machine", createFilter(client, severity), (sender, e) => events.Add(e.Event));

                check(manager, events);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void FilteredEventSubscriptionDeliversTheSelectedFieldsOfTheEventsItsWhereClauseLetsThrough()
        {
            SubscribeFiltered(
                (client, severity) => OpcFilter.Using(client)
                    .FromEvents(OpcEventTypes.Event)
                    .Where(severity >= 500)
                    .Select(new OpcSimpleAttributeOperand(OpcEventTypes.Event, "SourceNode")),
                (manager, events) =>
                {
                    // Severity 200 fails ">= 500" and 750 passes, so exactly one event is
                    // expected. The later one-second wait confirms the low event was dropped, not
                    // just late.
                    manager.ReportOverheat("Warm", (OpcEventSeverity)200);
                    manager.ReportOverheat("Too hot", (OpcEventSeverity)750);

                    OpcEvent reported;
                    Assert.True(events.TryTake(out reported, TimeSpan.FromSeconds(10)), "no event within 10 s");
                    Assert.Equal("Too hot", reported.DataStore.Get<OpcText>("Message")?.ToString());
                    Assert.Equal((ushort)750, reported.DataStore.Get<ushort>("Severity"));
                    // The selected SourceNode field arrives along with Message and Severity and
                    // holds the folder's node id.
                    Assert.Equal(OpcNodeId.Parse("ns=2;s=Machine"), reported.DataStore.Get<OpcNodeId>("SourceNode"));
                    Assert.False(events.TryTake(out reported, TimeSpan.FromSeconds(1)), "the where clause let a low severity event through");
                });
        }

        [Fact]
        public void WhereClauseBetweenLetsThroughOnlyTheEventsInsideTheRange()
        {
            SubscribeFiltered(
                (client, severity) => OpcFilter.Using(client).FromEvents(OpcEventTypes.Event).Where(severity.Between(500, 800)).Select(),
                OnlyTheEventInsideTheRangeComesThrough);
        }

        [Fact]
        public void WhereClauseBuiltFromAnElementListCanBeCombinedWithAnd()
        {
            SubscribeFiltered(
                (client, severity) => OpcFilter.Using(client).FromEvents(OpcEventTypes.Event).Where(new OpcContentFilter(severity >= 500) & (severity <= 800)).Select(),
                OnlyTheEventInsideTheRangeComesThrough);
        }

        private static void OnlyTheEventInsideTheRangeComesThrough(EventNodeManager manager, System.Collections.Concurrent.BlockingCollection<OpcEvent> events)
        {
            // 200 lies below the range, 750 inside and 900 above, so only "Inside" must come
            // through.
            manager.ReportOverheat("Low", (OpcEventSeverity)200);
            manager.ReportOverheat("Inside", (OpcEventSeverity)750);
            manager.ReportOverheat("High", (OpcEventSeverity)900);

            OpcEvent reported;
            Assert.True(events.TryTake(out reported, TimeSpan.FromSeconds(10)), "no event within 10 s");
            Assert.Equal("Inside", reported.DataStore.Get<OpcText>("Message")?.ToString());
            Assert.False(events.TryTake(out reported, TimeSpan.FromSeconds(1)), "an event outside the range came through");
        }

        [Fact]
        public void ClientAcknowledgesAnAlarmTheServerRaised()
        {
            var manager = new AlarmNodeManager();
            using (var server = new OpcServer(ExampleSettings.Address, manager))
            using (var client = new OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();

                var conditions = new System.Collections.Concurrent.BlockingCollection<OpcAlarmCondition>();
                // The cast gives null for any event that is not an alarm condition.
                client.SubscribeEvent("ns=2;s=Machine", (sender, e) => conditions.Add(e.Event as OpcAlarmCondition));

                manager.RaiseAlarm("Too hot");
                OpcAlarmCondition raised;
                Assert.True(conditions.TryTake(out raised, TimeSpan.FromSeconds(10)), "no alarm within 10 s");
                Assert.True(raised.IsActive);
                Assert.False(raised.IsAcked);

                // Acknowledge takes the received event's EventId, read from its data store, plus a
                // comment. The server then reports the condition again as acknowledged and still
                // active.
                raised.Acknowledge(client, raised.DataStore.Get<byte[]>("EventId"), "seen");
                OpcAlarmCondition acknowledged;
                Assert.True(conditions.TryTake(out acknowledged, TimeSpan.FromSeconds(10)), "no acknowledged state within 10 s");
                Assert.True(acknowledged.IsAcked);
                Assert.True(acknowledged.IsActive);
                // The server-side node must show the acknowledgment too, not only the event the
                // client received.
                Assert.True(manager.Alarm.IsAcked);

                client.Disconnect();
                server.Stop();
            }
        }
    }
}
