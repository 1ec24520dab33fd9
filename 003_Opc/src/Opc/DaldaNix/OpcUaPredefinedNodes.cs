/*
 * Loads the OPC UA stack's predefined node set once, on the first read of Nodes, from a binary
 * resource embedded in the stack assembly that holds ArgumentCollection. Every caller then shares
 * that one collection; Lazy's default mode lets only one thread run Load.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static class OpcUaPredefinedNodes
    {
        #region Static Fields

        private static readonly Lazy<NodeStateCollection> NodesInstance =
            new Lazy<NodeStateCollection>(Load);

        #endregion

        #region Static Properties

        public static NodeStateCollection Nodes
        {
            get { return NodesInstance.Value; }
        }

        #endregion

        #region Static Methods

        private static NodeStateCollection Load()
        {
            var nodes = new NodeStateCollection();
            // A fresh context is created only to decode the resource.
            nodes.LoadFromBinaryResource(OpcContext.New().GetContent(),
                "Opc.Ua.Core.Stack.Generated.Opc.Ua.PredefinedNodes.uanodes",
                typeof(ArgumentCollection).Assembly,
                false);

            return nodes;
        }

        #endregion
    }
}
