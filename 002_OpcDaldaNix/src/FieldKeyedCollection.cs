/*
 * Keeps EnumOption<T> entries keyed by each option's Value, so an option can be found by value.
 * AddField wraps a FieldInfo and adds it, and KeyedCollection throws when a second option has an
 * equal Value.
 */
using System.Collections.ObjectModel;
using System.Reflection;

internal sealed class FieldKeyedCollection<T> : KeyedCollection<T, EnumOption<T>> where T : new()
{
    #region constructors
    internal FieldKeyedCollection()
    {
    }
    #endregion

    #region implementation Functions
    internal EnumOption<T> AddField(FieldInfo field)
    {
        var result = new EnumOption<T>(field);
        this.Add(result);
        return result;
    }
    #endregion

    #region implementation of KeyedCollection
    protected override T GetKeyForItem(EnumOption<T> field)
    {
        ArgumentGuard.NotNull(field, ResourceStringCache.Lookup(414810001), false);

        return field.Value;
    }
    #endregion
}
