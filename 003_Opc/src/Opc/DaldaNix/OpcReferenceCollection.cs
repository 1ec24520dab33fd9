using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of <see cref="OpcReference"/> instances.
    /// </summary>
    public class OpcReferenceCollection : OpcCollection<OpcReference, IReference, List<IReference>>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReferenceCollection"/> class.
        /// </summary>
        public OpcReferenceCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReferenceCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// Another <see cref="IList{T}"/> instance to copy.
        /// </param>
        public OpcReferenceCollection(IList<OpcReference> list)
            : base(list)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReferenceCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The native <see cref="List{T}"/> to wrap.
        /// </param>
        internal OpcReferenceCollection(List<IReference> list)
            : base(list)
        {
        }

        #endregion
        #region Methods

        /// <summary>
        /// Adds given elements to this collection.
        /// </summary>
        /// <param name="target">
        /// The enumerable that contains the elements to add.
        /// </param>
        /// <remarks>
        /// If the collection is not empty, elements whose target node id, direction and type id
        ///     equal those of an element already contained are skipped.
        /// </remarks>
        internal override void AddUnique(IEnumerable<OpcReference> target)
        {
            // An empty collection skips the duplicate check entirely, so duplicates within target
            // itself are all added.
            if (this.Count == 0)
            {
                base.AddUnique(target);
                return;
            }

            foreach (var targetItem in target)
            {
                bool isEquals = false;

                // The comparison includes items added earlier in this same call, so repeated
                // entries in target after the first are skipped. The cost is the size of target
                // times the size of the collection.
                foreach (var item in this.Items)
                {
                    if (targetItem.TargetNodeId == item.TargetNodeId &&
                        targetItem.Direction == item.Direction &&
                        targetItem.TypeId == item.TypeId)
                    {
                        isEquals = true;
                        break;
                    }
                }

                if (!isEquals)
                {
                    this.Add(targetItem);
                }
            }
        }

        /// <summary>
        /// Creates a wrapper for a native reference.
        /// </summary>
        /// <param name="target">
        /// The native instance to convert or <c>null</c>.
        /// </param>
        /// <returns>
        /// An <see cref="OpcReference"/> instance or <c>null</c>.
        /// </returns>
        private protected override OpcReference CreateItem(IReference target)
        {
            // A null native entry yields a null item instead of throwing.
            if (target == null)
            {
                return null;
            }

            return new OpcReference(target);
        }

        #endregion
    }
}
