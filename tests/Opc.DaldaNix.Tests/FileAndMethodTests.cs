/*
 * Tests a server that exposes a file on disk and a two-argument method, driving both through a
 * client over a real connection. WithServerFile writes a temporary file and hands its path to
 * FileNodeManager. It then starts the server, connects a client, runs the given test, and deletes
 * the file whether or not the test passes. FileNodeManager puts a "Log" file node and a "Scale"
 * method node under a "Files" folder, which the tests reach as "ns=2;s=Files/Log" and
 * "ns=2;s=Files". Every test starts with the file holding "first\n", so lengths and contents can
 * be checked exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    /// <summary>A node manager with a file node over a file on disk and a method node with two arguments.</summary>
    internal class FileNodeManager : OpcNodeManager
    {
        /// <summary>
        /// Path of the disk file that the "Log" node reads and writes; it is set only by the
        /// constructor.
        /// </summary>
        private readonly string path;

        public FileNodeManager(string path)
            : base(Opc.DaldaNix.Example.ExampleNodeManager.Namespace)
        {
            this.path = path;
        }

        /// <summary>
        /// Only the folder is returned. The file and method nodes are attached by passing the
        /// folder as their parent, and the folder is hooked under the standard Objects folder so
        /// clients can browse to it.
        /// </summary>
        protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            var folder = new OpcFolderNode(new OpcName("Files", this.DefaultNamespaceIndex));
            references.Add(folder, OpcObjectTypes.ObjectsFolder);

            new OpcFileNode(folder, "Log", new FileInfo(this.path));
            // The lambda's parameter names and types become the method's input arguments, which
            // ClientReadsTheInputArgumentsOfAMethod checks as "value" of Double and "factor" of
            // Int32.
            new OpcMethodNode(folder, "Scale", new Func<double, int, double>((value, factor) => value * factor));

            return new IOpcNode[] { folder };
        }
    }

    public class FileAndMethodTests
    {
        private const string Address = "opc.tcp://localhost:48150/";

        /// <summary>Runs a test against a server whose file node holds "first\n" (in the given encoding, else UTF-8 without a byte order mark).</summary>
        private static void WithServerFile(System.Text.Encoding encoding, Action<OpcClient, string> test)
        {
            var path = Path.GetTempFileName();
            // Without a byte order mark the file is six bytes, so a full read returns 6, and
            // appending "second\n" (7 bytes) makes it 13.
            File.WriteAllText(path, "first\n", encoding ?? new System.Text.UTF8Encoding(false));

            try
            {
                // The usings sit inside try, so the server and client are disposed before finally
                // deletes the file, even when the test throws.
                using (var server = new OpcServer(Address, new FileNodeManager(path)))
                using (var client = new OpcClient(Address))
                {
                    server.Start();
                    client.Connect();

                    test(client, path);

                    client.Disconnect();
                    server.Stop();
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static void WithServerFile(Action<OpcClient, string> test) => WithServerFile(null, test);

        [Fact]
        public void ClientAppendsToAndReadsBackAServerFile()
        {
            WithServerFile((client, path) =>
            {
                OpcFile.AppendAllText(client, "ns=2;s=Files/Log", "second\n");

                Assert.Equal("first\nsecond\n", OpcFile.ReadAllText(client, "ns=2;s=Files/Log"));
                Assert.Equal("first\nsecond\n", File.ReadAllText(path));
                Assert.Equal(13, new Opc.DaldaNix.Client.OpcFileInfo(client, "ns=2;s=Files/Log").Length);
                // The folder node is not a file, so reading it as text throws instead of returning
                // anything.
                Assert.Throws<NotSupportedException>(() => OpcFile.ReadAllText(client, "ns=2;s=Files"));
            });
        }

        [Fact]
        public void ClientReadsTheTextOfAServerFileWithoutItsByteOrderMark()
        {
            WithServerFile(new System.Text.UTF8Encoding(true), (client, path) =>
            {
                // With the three-byte UTF-8 byte order mark written first, ReadAllText still gives
                // just the six characters of "first\n", with no mark in front.
                Assert.Equal("first\n", OpcFile.ReadAllText(client, "ns=2;s=Files/Log"));
            });
        }

        [Fact]
        public void ReadOfZeroBytesFromAServerFileDoesNotEndTheLaterReads()
        {
            WithServerFile((client, path) =>
            {
                using (var stream = OpcFile.OpenRead(client, "ns=2;s=Files/Log"))
                {
                    var buffer = new byte[16];
                    // A zero-length read returns 0 without ending the stream; the next read still
                    // gets all six bytes of "first\n".
                    Assert.Equal(0, stream.Read(buffer, 0, 0));
                    Assert.Equal(6, stream.Read(buffer, 0, buffer.Length));
                }
            });
        }

        [Fact]
        public void ClientWritesAServerFileAfterAFailedOpenInTheSameSession()
        {
            WithServerFile((client, path) =>
            {
                // The file is locked, so the session's first open fails.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // Any exception type is accepted from the failed open. What matters is that
                    // the append below, in the same session, still succeeds once the lock is
                    // released.
                    Assert.ThrowsAny<Exception>(() => OpcFile.ReadAllText(client, "ns=2;s=Files/Log"));
                }

                OpcFile.AppendAllText(client, "ns=2;s=Files/Log", "second\n");
                Assert.Equal("first\nsecond\n", File.ReadAllText(path));
            });
        }

        [Fact]
        public void ClientReadsTheInputArgumentsOfAMethod()
        {
            WithServerFile((client, path) =>
            {
                var method = (OpcMethodNodeInfo)client.BrowseNode("ns=2;s=Files").Child("Scale");
                var arguments = method.GetInputArguments();

                // The names come from the lambda's parameters, in declaration order.
                Assert.Equal(new[] { "value", "factor" }, arguments.Select(a => a.Name).ToArray());
                Assert.Equal(new[] { OpcDataType.Double, OpcDataType.Int32 }, arguments.Select(a => a.DataType.UnderlyingType).ToArray());
            });
        }
    }
}
