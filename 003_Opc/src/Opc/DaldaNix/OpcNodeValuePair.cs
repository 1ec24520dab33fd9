/*
 * Pairs a node value handle with an arbitrary value. The node must be given at construction, and
 * the pair supports deconstruction and a readable text form.
 */
namespace Opc.DaldaNix
{
    public struct OpcNodeValuePair
    {
        public OpcNodeValuePair(IOpcNodeValue node, object value)
        {
            // The node is validated before it is stored. The value is not checked, so it may be
            // null.
            Guard.ThrowIfNullDeep(node, nameof(node), false);

            this.Node = node;
            this.Value = value;
        }

        public IOpcNodeValue Node { get; }

        public object Value { get; }

        public void Deconstruct(out IOpcNodeValue node, out object value)
        {
            node = Node;
            value = Value;
        }

        public override string ToString()
        {
            // A default-constructed pair with no node shows an empty node id.
            return string.Format("Node = '{0}', Value = '{1}'", Node?.NodeId, Value);
        }
    }
}
