using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Represents a read-only collection of entries.
/// </summary>
[System.Reflection.Preserve]
internal sealed class EntryCollection : ReadOnlyCollection<Entry> {
    /// <summary>
    /// The list is wrapped, not copied, so changes to it show through this read-only view.
    /// </summary>
    public EntryCollection(IList<Entry> entries)
        : base(entries) {
    }
}
