/*
 * Holds delete-reference operations and can rebuild them from a stack
 * DeleteReferencesItemCollection. It reverses the mapping in
 * OpcDeleteReference.CreateDeleteReferencesItem, so an operation converted there and back keeps
 * its direction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of server delete reference operations.
    /// </summary>
    public class OpcDeleteReferenceCollection : Collection<OpcDeleteReference>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReferenceCollection"/> class,
        /// which is empty.
        /// </summary>
        public OpcDeleteReferenceCollection()
        {
        }

        // Internal API:

        internal OpcDeleteReferenceCollection(DeleteReferencesItemCollection deleteReferencesItems) :
            this()
        {
            Guard.ThrowIfNullDeep(deleteReferencesItems, "list", false);

            IEnumerator<DeleteReferencesItem> deleteReferencesEnum =
                deleteReferencesItems.GetEnumerator();
            while (deleteReferencesEnum.MoveNext())
            {
                DeleteReferencesItem deleteReferencesItem = deleteReferencesEnum.Current;

                // A null direction stands for deleting the reference both ways. The bidirectional
                // flag is checked first, so IsForward is ignored when it is set.
                OpcReferenceDirection? direction = null;
                if (!deleteReferencesItem.DeleteBidirectional)
                {
                    direction = OpcReferenceDirection.ParentToChild;
                    // For example, DeleteBidirectional false with IsForward false gives
                    // ChildToParent, and with IsForward true it gives ParentToChild.
                    if (!deleteReferencesItem.IsForward)
                    {
                        direction = OpcReferenceDirection.ChildToParent;
                    }
                }

                // The source, target and reference type identifiers go through the checks in the
                // OpcDeleteReference constructor for each item.
                OpcDeleteReference deleteReference = new OpcDeleteReference(
                    deleteReferencesItem.SourceNodeId,
                    deleteReferencesItem.TargetNodeId,
                    direction,
                    deleteReferencesItem.ReferenceTypeId);
                this.Add(deleteReference);
            }
        }
    }
}
