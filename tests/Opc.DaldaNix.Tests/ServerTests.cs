/*
 * Tests the server through two routes. One is an OPC UA client over TCP. The other is direct calls
 * to the stack's StandardServer services, using a session opened by hand with a secure channel
 * context. Most tests use the example's node manager or a small subclass that adds, removes or
 * translates nodes. The collection definition stops the tests that share the example's port from
 * overlapping, and ExampleSettings reads that address from the example assembly's configuration.
 * Each test starts a server in a using block, runs its reads, writes, calls or browses, and stops
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Configuration;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Example;
using Opc.DaldaNix.Server;
using Opc.Ua;
using Opc.Ua.Server;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    /// <summary>The tests that start a server on the example's address share its port: one at a time.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ServerCollection
    {
        /// <summary>
        /// NodeManagementTests and NodeSetTests use the same name, so all three classes form one
        /// collection that runs one test at a time.
        /// </summary>
        public const string Name = "Example server";
    }

    /// <summary>The address from the example's settings (example/App.config), as the example program uses it.</summary>
    internal static class ExampleSettings
    {
        public static string Address
        {
            get
            {
                // OpenExeConfiguration with the assembly's path opens the ".config" file beside
                // that assembly. This is how the tests get the same address as the example
                // program.
                var config = ConfigurationManager.OpenExeConfiguration(typeof(ExampleNodeManager).Assembly.Location);
                return config.AppSettings.Settings["ServerAddress"].Value;
            }
        }

        /// <summary>
        /// Returns a server that has already started. The caller owns it and must stop and dispose
        /// it, as every test here does with using.
        /// </summary>
        public static OpcServer StartServer()
        {
            var server = new OpcServer(Address, new ExampleNodeManager());
            server.Start();
            return server;
        }
    }

    [Collection(ServerCollection.Name)]
    public class ServerTests
    {
        /// <summary>
        /// The example's namespace URI. Id maps it to the index that each running server assigns.
        /// </summary>
        private static readonly string Ns = ExampleNodeManager.Namespace;

        /// <summary>
        /// Builds a string node id from a path with the server's index for the example URI. For
        /// example, "Machine/Speed" at index 2 gives ns=2;s=Machine/Speed.
        /// </summary>
        private static NodeId Id(StandardServer server, string path)
        {
            return new NodeId(path, (ushort)server.CurrentInstance.NamespaceUris.GetIndex(Ns));
        }

        /// <summary>Creates and activates a session as a client does, on a secure channel of the server's endpoint.</summary>
        private static RequestHeader OpenSession(StandardServer server)
        {
            // The session services below run on a secure channel. So a context for the server's
            // first endpoint, with binary encoding, is made current before they are called.
            SecureChannelContext.Current = new SecureChannelContext("tests", server.GetEndpoints()[0], RequestEncoding.Binary);
            // The call passes a client description, the endpoint URL, the session name "tests", no
            // nonce and no certificate. 60000 is the requested timeout in milliseconds. Of the
            // outputs, only the authentication token is used.
            server.CreateSession(new RequestHeader(), new ApplicationDescription { ApplicationUri = "urn:tests", ApplicationType = ApplicationType.Client },
                null, ExampleSettings.Address, "tests", null, null, 60000, 0,
                out NodeId sessionId, out NodeId token, out double timeout, out byte[] nonce, out byte[] certificate,
                out EndpointDescriptionCollection endpoints, out SignedSoftwareCertificateCollection software, out SignatureData signature, out uint maxRequest);

            // The token identifies the session, so this header is returned and reused for every
            // later request in the test.
            var header = new RequestHeader { AuthenticationToken = token };
            // Activation uses an anonymous identity and empty signatures. Read, Write and Call
            // accept the session only after this step.
            server.ActivateSession(header, new SignatureData(), new SignedSoftwareCertificateCollection(), new StringCollection(),
                new ExtensionObject(new AnonymousIdentityToken()), new SignatureData(), out nonce, out StatusCodeCollection results, out DiagnosticInfoCollection infos);
            return header;
        }

        [Fact]
        public void ServerReadsWritesAndCallsThroughItsServices()
        {
            using (var server = ExampleSettings.StartServer())
            {
                // Instance is the stack's StandardServer behind the OpcServer, so these calls
                // bypass the client and the transport entirely.
                StandardServer services = server.Instance;
                var header = OpenSession(services);
                var speed = Id(services, "Machine/Speed");

                services.Read(header, 0, TimestampsToReturn.Both, new ReadValueIdCollection { new ReadValueId { NodeId = speed, AttributeId = Attributes.Value } },
                    out DataValueCollection values, out DiagnosticInfoCollection infos);
                Assert.True(StatusCode.IsGood(values[0].StatusCode));
                // 1200 is the speed that the example node manager starts with.
                Assert.Equal(1200, values[0].Value);

                // Writing 1500 and reading it back shows that the write reached the node's stored
                // value.
                services.Write(header, new WriteValueCollection { new WriteValue { NodeId = speed, AttributeId = Attributes.Value, Value = new DataValue(new Variant(1500)) } },
                    out StatusCodeCollection written, out infos);
                Assert.True(StatusCode.IsGood(written[0]));

                services.Read(header, 0, TimestampsToReturn.Both, new ReadValueIdCollection { new ReadValueId { NodeId = speed, AttributeId = Attributes.Value } },
                    out values, out infos);
                Assert.Equal(1500, values[0].Value);

                // Calls Machine/Add on the Machine object with inputs 2 and 3. The first output
                // must be 5.
                var call = new CallMethodRequest { ObjectId = Id(services, "Machine"), MethodId = Id(services, "Machine/Add") };
                call.InputArguments.Add(new Variant(2));
                call.InputArguments.Add(new Variant(3));
                services.Call(header, new CallMethodRequestCollection { call }, out CallMethodResultCollection called, out infos);
                Assert.True(StatusCode.IsGood(called[0].StatusCode));
                Assert.Equal(5, called[0].OutputArguments[0].Value);

                server.Stop();
                // After Stop, the address must no longer be found among the in-process servers.
                Assert.Null(InProcessServers.Find(ExampleSettings.Address));
            }
        }

        [Fact]
        public void NodeManagerSeesTheClientsWriteAndRead()
        {
            // This test uses its own port rather than the example's address.
            const string address = "opc.tcp://localhost:48121/";
            var manager = new ExampleNodeManager();
            var seen = new List<string>();
            // AfterWrite records each token's node id and written value. BeforeRead records each
            // node id.
            manager.AfterWrite += (sender, e) => seen.AddRange(e.Tokens.Select(token => "write " + token.Node.Id + " " + token.Value.Value));
            manager.BeforeRead += (sender, e) => seen.AddRange(e.Tokens.Select(token => "read " + token.Node.Id));

            using (var server = new OpcServer(address, manager))
            using (var client = new Opc.DaldaNix.Client.OpcClient(address))
            {
                server.Start();
                client.Connect();

                client.WriteNode("ns=2;s=Machine/Speed", 1500);
                client.ReadNode("ns=2;s=Machine/Speed");

                // Assert.Equal compares the sequences in order. So each event fires once, with one
                // token, and the write's entry comes before the read's.
                Assert.Equal(new[] { "write ns=2;s=Machine/Speed 1500", "read ns=2;s=Machine/Speed" }, seen);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ServerKeepsAcceptingSessionsAfterManyConnects()
        {
            const string address = "opc.tcp://localhost:48125/";
            using (var server = new OpcServer(address, new ExampleNodeManager()))
            {
                server.Start();

                // More sessions one after another than the limiter allows at one time.
                for (var i = 0; i < 40; i++)
                {
                    // Forty connects run one after another, each disposed after Disconnect. Every
                    // one must still reach the Connected state.
                    using (var client = new Opc.DaldaNix.Client.OpcClient(address))
                    {
                        client.Connect();
                        Assert.Equal(OpcClientState.Connected, client.State);
                        client.Disconnect();
                    }
                }

                server.Stop();
            }
        }

        /// <summary>A node manager with one array variable whose value rank is one or more dimensions.</summary>
        private class SamplesNodeManager : OpcNodeManager
        {
            public SamplesNodeManager()
                : base(ExampleNodeManager.Namespace)
            {
            }

            /// <summary>
            /// Lab hangs under the objects folder. Samples is tied to lab through its constructor's
            /// parent argument, which is why only lab is returned. The test reads Samples as
            /// ns=2;s=Lab/Samples.
            /// </summary>
            protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
            {
                var lab = new OpcFolderNode(new OpcName("Lab", this.DefaultNamespaceIndex));
                references.Add(lab, OpcObjectTypes.ObjectsFolder);
                new OpcDataVariableNode(lab, "Samples", new[] { 1, 2, 3 }) { ValueRank = ValueRanks.OneOrMoreDimensions };

                return new IOpcNode[] { lab };
            }
        }

        [Fact]
        public void ServerReadsAnArrayWhoseValueRankIsOneOrMoreDimensions()
        {
            const string address = "opc.tcp://localhost:48128/";
            using (var server = new OpcServer(address, new SamplesNodeManager()))
            using (var client = new Opc.DaldaNix.Client.OpcClient(address))
            {
                server.Start();
                client.Connect();

                var value = client.ReadNode("ns=2;s=Lab/Samples");
                Assert.Equal(OpcStatusCode.Good, value.Status.Code);
                // The cast requires the value to arrive as an int array holding 1, 2 and 3.
                Assert.Equal(new[] { 1, 2, 3 }, (int[])value.Value);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ServerAnswersAnUnknownNodeWithBadNodeIdUnknown()
        {
            using (var server = ExampleSettings.StartServer())
            {
                StandardServer services = server.Instance;
                var header = OpenSession(services);

                // The example never creates "Machine/Nothing", so the read answers that item with
                // BadNodeIdUnknown instead of throwing.
                services.Read(header, 0, TimestampsToReturn.Both, new ReadValueIdCollection { new ReadValueId { NodeId = Id(services, "Machine/Nothing"), AttributeId = Attributes.Value } },
                    out DataValueCollection values, out DiagnosticInfoCollection infos);
                Assert.Equal(StatusCodes.BadNodeIdUnknown, values[0].StatusCode.Code);

                server.Stop();
            }
        }

        [Fact]
        public void ServerRefusesAWriteOfTheWrongType()
        {
            using (var server = ExampleSettings.StartServer())
            using (var client = new Client.OpcClient(ExampleSettings.Address))
            {
                client.Connect();

                // A string written to Speed and a double array written to Counters are both
                // refused with BadTypeMismatch. Speed keeps its 1200.
                Assert.Equal(OpcStatusCode.BadTypeMismatch, client.WriteNode("ns=2;s=Machine/Speed", "abc").Code);
                Assert.Equal(OpcStatusCode.BadTypeMismatch, client.WriteNode("ns=2;s=Machine/Counters", new[] { 1.5, 2.5 }).Code);
                Assert.Equal(1200, client.ReadNode("ns=2;s=Machine/Speed").Value);

                client.Disconnect();
                server.Stop();
            }
        }

        /// <summary>The example's node manager, with a way to remove one of its nodes.</summary>
        private sealed class RemovingNodeManager : ExampleNodeManager
        {
            /// <summary>
            /// Looks up the node by its parsed id and removes it from the running manager. The test
            /// calls this after Start.
            /// </summary>
            public void Remove(string nodeId) => RemoveNode(GetNode(OpcNodeId.Parse(nodeId)));
        }

        [Fact]
        public void ServerNoLongerBrowsesARemovedNode()
        {
            var manager = new RemovingNodeManager();
            using (var server = new OpcServer(ExampleSettings.Address, manager))
            using (var client = new Client.OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();

                manager.Remove("ns=2;s=Machine/Speed");
                // The removed node reads as unknown, and the browse below must skip it while still
                // listing its sibling Temperature.
                Assert.Equal(OpcStatusCode.BadNodeIdUnknown, client.ReadNode("ns=2;s=Machine/Speed").Status.Code);
                var names = client.BrowseNode("ns=2;s=Machine").Children().Select(n => n.Name.ToString()).ToList();
                Assert.DoesNotContain("Speed", names);
                Assert.Contains("Temperature", names);

                client.Disconnect();
                server.Stop();
            }
        }

        /// <summary>The example's node manager with translated display names of the machine.</summary>
        private sealed class TranslatingNodeManager : ExampleNodeManager
        {
            /// <summary>
            /// German and French names are added to Machine after the base class creates the nodes
            /// and before they are returned to the server.
            /// </summary>
            protected override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
            {
                var nodes = base.CreateNodes(references).ToList();
                // Picks the first returned node named "Machine". The cast expects it to be a
                // folder.
                var machine = (OpcFolderNode)nodes.First(n => n.Name.Value == "Machine");
                machine.DisplayNames.Add("de-DE", "Maschine");
                machine.DisplayNames.Add("fr-FR", "Machine FR");
                return nodes;
            }
        }

        /// <summary>The example's node manager with node id variables on the machine.</summary>
        private sealed class NodeIdNodeManager : ExampleNodeManager
        {
            protected override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
            {
                var nodes = base.CreateNodes(references).ToList();
                var machine = (OpcFolderNode)nodes.First(n => n.Name.Value == "Machine");
                // Type holds one node id and Types an array of one, both pointing at Machine.
                new OpcNodeIdVariableNode(machine, "Type", null, OpcNodeId.Parse("ns=2;s=Machine"));
                new OpcNodeIdArrayVariableNode(machine, "Types", new[] { OpcNodeId.Parse("ns=2;s=Machine") });
                return nodes;
            }
        }

        [Theory]
        [InlineData("de-AT", "fr-CA")]
        [InlineData("zz-ZZ", "de-DE")]
        public void ServerReadsTheDisplayNameInTheClientsFirstMatchingLocale(string first, string second)
        {
            using (var server = new OpcServer(ExampleSettings.Address, new TranslatingNodeManager()))
            using (var client = new Client.OpcClient(ExampleSettings.Address))
            {
                server.Start();
                // The locales are set before Connect, in order of preference.
                client.Locales.Add(first);
                client.Locales.Add(second);
                client.Connect();

                var value = client.ReadNode("ns=2;s=Machine", OpcAttribute.DisplayName);
                Assert.True(value.Status.IsGood);
                // In the first row neither locale is present, and de-AT is expected to match de-DE
                // by language before fr-CA is tried. In the second row zz-ZZ matches nothing and
                // de-DE matches exactly.
                Assert.Equal("Maschine", value.Value.ToString());

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ServerGivesNodeIdVariablesTheNodeIdDataType()
        {
            using (var server = new OpcServer(ExampleSettings.Address, new NodeIdNodeManager()))
            using (var client = new Client.OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();

                // The DataType attribute is read and cast to OpcNodeId. Both the scalar and the
                // array variable must report the NodeId data type.
                Assert.Equal(OpcDataTypes.NodeId, (OpcNodeId)client.ReadNode("ns=2;s=Machine/Type", OpcAttribute.DataType).Value);
                Assert.Equal(OpcDataTypes.NodeId, (OpcNodeId)client.ReadNode("ns=2;s=Machine/Types", OpcAttribute.DataType).Value);

                client.Disconnect();
                server.Stop();
            }
        }

        /// <summary>A variable node made by the base class's own constructors, as a plain subclass makes it.</summary>
        private sealed class PlainVariableNode : OpcVariableNode
        {
            /// <summary>
            /// Only the parent-and-name base constructor is used. The node manager then sets the
            /// data type through the initializer.
            /// </summary>
            public PlainVariableNode(IOpcNode parent, OpcName name) : base(parent, name) { }
        }

        /// <summary>The example's node manager with a plain and a multi-state discrete variable of the DataValue data type.</summary>
        private sealed class DataValueVariableNodeManager : ExampleNodeManager
        {
            protected override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
            {
                var nodes = base.CreateNodes(references).ToList();
                var machine = nodes.First(n => n.Name.Value == "Machine");
                // The plain variable and the multi-state discrete one are both set to the same
                // data type, OpcDataTypes.Value.
                new PlainVariableNode(machine, "Record") { DataTypeId = OpcDataTypes.Value };
                new OpcMultiStateDiscreteNode(machine, "Mode") { DataTypeId = OpcDataTypes.Value };
                return nodes;
            }
        }

        [Theory]
        [InlineData("ns=2;s=Machine/Record")]
        [InlineData("ns=2;s=Machine/Mode")]
        public void ServerStoresANullWrittenToADataValueVariable(string nodeId)
        {
            using (var server = new OpcServer(ExampleSettings.Address, new DataValueVariableNodeManager()))
            using (var client = new Client.OpcClient(ExampleSettings.Address))
            {
                server.Start();
                client.Connect();

                // Writing null must succeed, and the value must read back as null for both kinds
                // of variable.
                Assert.True(client.WriteNode(nodeId, null).IsGood);
                Assert.Null(client.ReadNode(nodeId).Value);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void ServerRefusesARequestWithoutSession()
        {
            using (var server = ExampleSettings.StartServer())
            {
                StandardServer services = server.Instance;
                // A default RequestHeader carries no authentication token. So Read must throw
                // ServiceResultException with a bad status instead of returning results.
                var error = Assert.Throws<ServiceResultException>(() => services.Read(new RequestHeader(), 0, TimestampsToReturn.Both,
                    new ReadValueIdCollection { new ReadValueId { NodeId = Id(services, "Machine/Speed"), AttributeId = Attributes.Value } },
                    out DataValueCollection values, out DiagnosticInfoCollection infos));
                Assert.True(StatusCode.IsBad(error.StatusCode));

                server.Stop();
            }
        }

        [Fact]
        public void ServerAsksForANewCertificateWhenItsOwnHasExpired()
        {
            // A unique temporary folder holds all four certificate stores. Finally deletes it even
            // when an assertion fails.
            var stores = Path.Combine(Path.GetTempPath(), "expired-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var server = new OpcServer(ExampleSettings.Address, new ExampleNodeManager()))
                {
                    // The stores are redirected before Start, so the server looks for its own
                    // certificate where the expired one is written.
                    server.CertificateStores.ApplicationStore.Path = Path.Combine(stores, "own");
                    server.CertificateStores.TrustedPeerStore.Path = Path.Combine(stores, "trusted");
                    server.CertificateStores.TrustedIssuerStore.Path = Path.Combine(stores, "issuers");
                    server.CertificateStores.RejectedStore.Path = Path.Combine(stores, "rejected");

                    // the application's certificate from two years ago, valid for one year
                    var expired = CertificateFactory.CreateCertificate("Directory", server.CertificateStores.ApplicationStore.Path, null, "urn:tests",
                        server.ApplicationName, null, new List<string> { "localhost" }, 2048, DateTime.UtcNow.AddYears(-2), 12, 256, false, null, null);

                    var reasons = new List<OpcCertificateValidationResult>();
                    // The certificate made above starts two years back and lasts 12 months, so it
                    // ended about a year ago. It uses a 2048-bit key and a 256-bit hash. The
                    // handler records why a certificate is requested and offers no alternative.
                    // The server must then provide one that differs from the expired one and is
                    // still valid.
                    server.CertificateRequested += (sender, e) => { reasons.Add(e.Reason); e.AlternativeCertificate = null; };
                    server.Start();

                    // Exactly one request is expected, and its reason must be TimeInvalid.
                    Assert.Equal(OpcCertificateValidationResult.TimeInvalid, Assert.Single(reasons));
                    Assert.NotEqual(expired.Thumbprint, server.Certificate.Thumbprint);
                    Assert.True(server.Certificate.NotAfter > DateTime.Now);

                    server.Stop();
                }
            }
            finally
            {
                // Recursive delete removes every store, including the certificate made during
                // Start.
                Directory.Delete(stores, true);
            }
        }
    }
}
