extern alias LabView;

using System;
using System.Configuration;
using Opc.DaldaNix.Server;
using LabViewClient = LabView::Opc.DaldaNix.Client.LabView.OpcClient;

namespace Opc.DaldaNix.Example
{
    /// <summary>
    /// Does the host's part: starts the project's server with a small node manager at the address from the
    /// settings, then creates the LabVIEW wrapper's client as LabVIEW would and connects it.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            string address = ConfigurationManager.AppSettings["ServerAddress"] ?? "opc.tcp://localhost:4840/";

            using (var server = new OpcServer(address, new ExampleNodeManager()))
            {
                server.Start();
                Console.WriteLine("Server started at " + address);

                using (var client = new LabViewClient())
                {
                    client.ServerAddress = address;
                    client.Connect();
                    Console.WriteLine("Wrapper state: " + client.State);

                    string speed = "ns=2;s=Machine/Speed";
                    Console.WriteLine("Speed = " + client.ReadNode(speed).Value);
                    Console.WriteLine("Write 1500 good: " + client.WriteNode(speed, 1500).IsGood);
                    Console.WriteLine("Speed = " + client.ReadNode(speed).Value);
                    Console.WriteLine("Add(2, 3) = " + client.CallMethod("ns=2;s=Machine", "ns=2;s=Machine/Add", new object[] { 2, 3 })[0]);

                    client.Disconnect();
                }

                server.Stop();
            }

            return 0;
        }
    }
}
