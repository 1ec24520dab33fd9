/*
 * Loads the predefined OPC UA node set once, on first access to Nodes, from a binary resource
 * embedded in the assembly that declares ArgumentCollection.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static class OpcUaPredefinedNodes
    {
        /// <summary>
        /// Lazy with a factory defaults to thread-safe execution, so Load runs at most once; an
        /// exception thrown by Load is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<NodeStateCollection> NodesInstance = new Lazy<NodeStateCollection>( Load );

        public static NodeStateCollection Nodes => NodesInstance.Value;

        private static NodeStateCollection Load()
        {
            var nodes = new NodeStateCollection();
            var context = OpcContext.New().GetContent();

            nodes.LoadFromBinaryResource( context, "Schema/Opc.Ua.PredefinedNodes.uanodes", typeof( ArgumentCollection ).Assembly, false );

            return nodes;
        }
    }
}
