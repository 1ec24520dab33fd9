using Opc.DaldaNix.Server;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides a strongly-typed collection of <see cref="OpcNodeManager"/> objects.
    /// </summary>
    public class OpcNodeManagerCollection : Collection<OpcNodeManager>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeManagerCollection"/> class that is empty and
        /// has the default initial capacity.
        /// </summary>
        public OpcNodeManagerCollection() : base() { }
    }
}
