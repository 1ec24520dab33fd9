using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only element collection that contains the container instances.
    /// </summary>
    /// <seealso cref="ReadOnlyCollection{OpcContentFilterElement}" />
    public class OpcContentFilterElementReadOnlyCollection : ReadOnlyCollection<OpcContentFilterElement>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilterElementReadOnlyCollection"/> class.
        /// </summary>
        /// <param name="list">The underlying list to wrap.</param>
        public OpcContentFilterElementReadOnlyCollection(IList<OpcContentFilterElement> list)
            : base(list)
        {
        }
    }
}
