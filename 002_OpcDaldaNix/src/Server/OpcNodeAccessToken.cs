/*
 * Describes one access to a node attribute: the stack node handle, attribute, index range, data
 * encoding, value and a result. Only Result can change after construction, so handlers report each
 * token's outcome through it; the index given at construction comes back from GetClientHandle.
 */
using Opc.Ua;
using Opc.Ua.Server;

using System;
using System.Text;

namespace Opc.DaldaNix.Server
{
    public class OpcNodeAccessToken
    {
        private readonly OpcAttribute   _attribute;
        private readonly OpcName        _encoding;
        private readonly NodeHandle     _handle;
        private readonly NumericRange   _range;
        /// <summary>
        /// Not readonly, unlike the other fields, because Result has a setter.
        /// </summary>
        private          OpcResult      _result;
        private readonly OpcValue       _value;
        private readonly int            _index;

        public OpcAttribute   Attribute  { get => _attribute; }
        public OpcName        Encoding   { get => _encoding; }
        [CLSCompliant(false)]
        public NodeHandle     Handle     { get => _handle; }
        [CLSCompliant(false)]
        public NumericRange   IndexRange { get => _range; }
        public OpcResult      Result     { get => _result; set => _result = value; }
        public OpcValue       Value      { get => _value;  }

        public IOpcNode Node
        {
            // Resolves the node through the handle on every read; the constructor does not check
            // the handle, so a null handle fails here.
            get => NodeStateBinder.ToOpcNode(this.Handle.Node);
        }

        internal OpcNodeAccessToken(int index, NodeHandle handle, OpcAttribute attribute, NumericRange range, OpcName encoding, OpcResult result, OpcValue value)
        {
            _index      = index;
            _handle     = handle;
            _attribute  = attribute;
            _range      = range;
            _encoding   = encoding;
            _result     = result;
            _value      = value;
        }

        /// <summary>
        /// Returns the index passed to the constructor.
        /// </summary>
        internal int GetClientHandle()
        {
            return _index;
        }
    }
}
