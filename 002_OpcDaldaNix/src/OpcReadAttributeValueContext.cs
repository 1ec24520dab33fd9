using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a <see cref="IOpcApplicationInstance"/> derivation of the 
    /// <see cref="ISystemContext"/> used to read an attribute value of 
    /// an <see cref="OpcNode"/>.
    /// </summary>
    public class OpcReadAttributeValueContext : OpcReadAttributeValueContext<OpcNode>
    {
        /// <summary>
        /// Fixes the node type to OpcNode; instances are created only inside this library.
        /// </summary>
        internal OpcReadAttributeValueContext(IOpcApplicationInstance owner, ISystemContext context, OpcNode node)
            : base(owner, context, node)
        { }
    }

    /// <summary>
    /// Represents a <see cref="IOpcApplicationInstance"/> derivation of the 
    /// <see cref="ISystemContext"/> used to read an attribute value of 
    /// an <see cref="IOpcNode"/> instance.
    /// </summary>
    /// 
    /// <typeparam name="T">
    /// The type of object whose attribute value was requested in this context.
    /// </typeparam>
    public class OpcReadAttributeValueContext<T> : OpcNodeContext<T>
        where T : IOpcNode
    {
        /// <summary>
        /// Generic form narrowing the node type to any IOpcNode.
        /// </summary>
        internal OpcReadAttributeValueContext(IOpcApplicationInstance owner, ISystemContext context, T node)
            : base(owner, context, node)
        { }
    }
}
