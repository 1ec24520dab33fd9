/*
 * Collection of references backed by a list of stack IReference objects, wrapping each stored item
 * in an OpcReference and skipping duplicates when a range is added to a collection that already
 * holds items.
 */
#region Using Directives

using Opc.Ua;

using System.Collections.Generic;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of references.
    /// </summary>
    public class OpcReferenceCollection : OpcCollection<OpcReference, IReference, List<IReference>>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReferenceCollection"/> class.
        /// </summary>
        public OpcReferenceCollection()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReferenceCollection"/> class.
        /// </summary>
        /// <param name="list">The list.</param>
        public OpcReferenceCollection(IList<OpcReference> list)
            : base(list)
        { }

        #endregion

        #region Internal Constructors

        internal OpcReferenceCollection(List<IReference> list)
            : base(list)
        { }

        #endregion

        #region Protected Methods

        internal override void AddRange(IEnumerable<OpcReference> values)
        {
            // With no existing items, the whole range goes to the base method and this method
            // checks none of it for duplicates.
            if (this.Count == 0)
            {
                base.AddRange(values);
                return;
            }
            foreach (var reference in values)
            {
                bool sameFound = false;

                foreach (var item in this.Items)
                {
                    // Two references count as the same only when target node ID, direction and
                    // type ID all match. Items added earlier in this loop are in Items too, so
                    // adding A, A to a collection holding B gives B, A.
                    if (reference.TargetNodeId == item.TargetNodeId && reference.Direction == item.Direction && reference.TypeId == item.TypeId)
                    {
                        sameFound = true;
                        break;
                    }
                }

                if (!sameFound)
                {
                    this.Add(reference);
                }
            }
        }

        private protected override OpcReference CreateItem(IReference content)
        {
            // A null stack reference yields a null item instead of a wrapper, since the
            // OpcReference constructor rejects null content.
            if (content == null)
            {
                return null;
            }

            return new OpcReference(content);
        }

        #endregion
    }
}
