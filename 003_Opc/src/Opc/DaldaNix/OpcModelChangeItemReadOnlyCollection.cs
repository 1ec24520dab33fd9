using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Provides a read-only list of
    ///   <see cref="OpcModelChangeItem" />
    ///   objects.
    /// </summary>
    /// <seealso cref="ReadOnlyCollection{T}" />
    public class OpcModelChangeItemReadOnlyCollection : ReadOnlyCollection<OpcModelChangeItem>
    {
        /// <summary>
        /// The list is wrapped rather than copied, so changes made by whoever still holds it show
        /// through this view.
        /// </summary>
        public OpcModelChangeItemReadOnlyCollection(IList<OpcModelChangeItem> list)
            : base(list)
        {
        }
    }
}
