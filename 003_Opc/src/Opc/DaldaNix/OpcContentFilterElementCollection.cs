using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a element collection that contains the container instances.
    /// </summary>
    /// <seealso cref="Collection{OpcContentFilterElement}" />
    public class OpcContentFilterElementCollection : Collection<OpcContentFilterElement>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilterElementCollection"/> class.
        /// </summary>
        public OpcContentFilterElementCollection()
        {
        }
    }
}
