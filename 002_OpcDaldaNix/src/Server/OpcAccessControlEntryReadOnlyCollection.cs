namespace Opc.DaldaNix.Server
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a read-only collection of the <see cref="OpcAccessControlEntry"/> class.
    /// </summary>
    public class OpcAccessControlEntryReadOnlyCollection : ReadOnlyCollection<OpcAccessControlEntry>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAccessControlEntryReadOnlyCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The list of entries in the collection.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="list"/> is <c>null</c> (<c>Nothing</c> in Visual Basic.NET).
        /// </exception>
        public OpcAccessControlEntryReadOnlyCollection(IList<OpcAccessControlEntry> list) : base(list)
        {
        }
    }
}
