/*
 * Immutable pair of a node id and a display name, both as text, returned by BrowseNode and
 * BrowseChildNodes. The internal constructor passes both values to Guard.ValidateNotNull before
 * storing them.
 */
using System.Diagnostics;

namespace Opc.DaldaNix.Client.LabView
{
    [DebuggerDisplay("{NodeId}, Name = {Name}")]
    public class OpcNodeInfo
    {
        private readonly string _nodeId;
        private readonly string _name;

        internal OpcNodeInfo(string nodeId, string name)
        {
            Guard.ValidateNotNull(nodeId, nameof(nodeId), false);
            Guard.ValidateNotNull(name, nameof(name), false);
            _nodeId = nodeId;
            _name = name;
        }

        public string NodeId => _nodeId;

        public string Name => _name;
    }
}
