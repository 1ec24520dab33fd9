using System.Linq;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of references to delete.
    /// </summary>
    public class OpcDeleteReferenceCollection
        : Collection<OpcDeleteReference>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReferenceCollection" /> class.
        /// </summary>
        public OpcDeleteReferenceCollection()
        {
        }

        /// <summary>
        /// Initializes the collection from an existing internal collection.
        /// </summary>
        /// <param name="collection">The existing internal collection of data to initialize
        /// the collection from during construction.</param>
        internal OpcDeleteReferenceCollection(Opc.Ua.DeleteReferencesItemCollection collection)
        {
            ArgumentGuard.NotNull(collection, ResourceStringCache.Lookup(414791244), false);
            
            foreach (var item in collection)
            {
                // Check if we should sync both nodes, otherwise delete the direction
                // specified.
                OpcReferenceDirection? direction = null;

                // The mapping is the inverse of ToDeleteReferencesItem. Bidirectional becomes
                // null, forward becomes ParentToChild, and otherwise it is ChildToParent.
                if (!item.DeleteBidirectional)
                {
                    direction = OpcReferenceDirection.ParentToChild;

                    // Check for a reversed direction reference.
                    if (!item.IsForward)
                    {
                        direction = OpcReferenceDirection.ChildToParent;
                    }
                }

                // The constructor validates the target and reference type, so an item with a null
                // target or reference type throws here.
                var reference = new OpcDeleteReference(
                    (OpcNodeId)item.SourceNodeId,
                    (OpcNodeId)item.TargetNodeId,
                    direction,
                    (OpcNodeId)item.ReferenceTypeId);

                Add(reference);
            }
        }
    }
}
