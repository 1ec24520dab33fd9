/*
 * Builds the example server's address space: one "Machine" folder linked under the Objects folder,
 * holding boolean, integer, floating-point, string and array variables with starting values, plus
 * an "Add" method. The folder is created with the node manager's default namespace index, and each
 * child gets the folder as its first constructor argument. Only the folder is returned from
 * CreateNodes.
 */
using System.Collections.Generic;
using Opc.DaldaNix;
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix.Example
{
    /// <summary>
    /// A small node manager: a folder with variables of a few types and arrays, and a method.
    /// </summary>
    public class ExampleNodeManager : OpcNodeManager
    {
        public const string Namespace = "http://example.org/DaldaNix/Machine";

        public ExampleNodeManager()
            : base(Namespace)
        {
        }

        protected override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            var machine = new OpcFolderNode(new OpcName("Machine", this.DefaultNamespaceIndex));
            // Links the folder under the standard Objects folder, where clients browsing the
            // server start.
            references.Add(machine, OpcObjectTypes.ObjectsFolder);

            new OpcDataVariableNode<bool>(machine, "IsRunning", true);
            new OpcDataVariableNode<int>(machine, "Speed", 1200);
            new OpcDataVariableNode<double>(machine, "Temperature", 21.5);
            new OpcDataVariableNode<string>(machine, "Name", "Press 1");
            new OpcDataVariableNode<int[]>(machine, "Counters", new[] { 1, 2, 3 });
            new OpcDataVariableNode<double[]>(machine, "Setpoints", new[] { 0.5, 1.5 });
            new OpcDataVariableNode<byte[]>(machine, "Data", new byte[] { 1, 2, 3 });
            // Wraps a two-int delegate; Add(2, 3) returns 5.
            new OpcMethodNode(machine, "Add", new System.Func<int, int, int>((a, b) => a + b));

            return new IOpcNode[] { machine };
        }
    }
}
