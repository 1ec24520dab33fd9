using System.Linq;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of nodes to delete.
    /// </summary>
    public class OpcDeleteNodeCollection
        : Collection<OpcDeleteNode>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeCollection" /> class.
        /// </summary>
        public OpcDeleteNodeCollection()
        {
        }

        /// <summary>
        /// Initializes the collection from an existing internal collection.
        /// </summary>
        /// <param name="collection">The existing internal collection of data to initialize
        /// the collection from during construction.</param>
        internal OpcDeleteNodeCollection(Opc.Ua.DeleteNodesItemCollection collection)
        {
            // Each stack item is converted with a cast, so the delete-target-references flag is
            // carried over unchanged.
            ArgumentGuard.NotNull(collection, ResourceStringCache.Lookup(414791244), false);
            
            foreach (var item in collection)
            {
                var node = new OpcDeleteNode(
                    (OpcNodeId)item.NodeId,
                    item.DeleteTargetReferences);

                // The items keep the order of the stack collection.
                Add(node);
            }
        }
    }
}
