using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of nodes.
    /// </summary>
    /// <seealso cref="Collection{T}" />
    public class OpcNodeCollection : Collection<IOpcNode>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeCollection" /> class.
        /// </summary>
        public OpcNodeCollection() :
            base()
        {
        }
    }
}
