using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a neutral node value.
    /// </summary>
    public struct OpcNodeValuePair
    {
        private readonly IOpcNodeValue _node;
        private readonly object _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValuePair"/> struct.
        /// </summary>
        /// <param name="node">
        /// The node to associate.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="node" /> is <see langword="null"/>.
        /// </exception>
        public OpcNodeValuePair(IOpcNodeValue node, object value)
        {
            // A null node throws; a null value is accepted.
            ArgumentValidator.NotNull(node, nameof(node), false);

            _node = node;
            _value = value;
        }

        /// <summary>
        /// Gets the node.
        /// </summary>
        /// <value>
        /// The node.
        /// </value>
        public readonly IOpcNodeValue Node => _node;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public readonly object Value => _value;

        /// <summary>
        /// Deconstructs the specified node.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public void Deconstruct(out IOpcNodeValue node, out object value)
        {
            node = this.Node;
            value = this.Value;
        }

        /// <summary>
        /// Returns a <see cref="String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Formats as "[nodeId]=value", for example "[ns=2;s=Speed]=42". A default-constructed
            // pair has no node and shows an empty node id.
            return String.Format("[{0}]={1}", this.Node?.NodeId, this.Value);
        }
    }
}
