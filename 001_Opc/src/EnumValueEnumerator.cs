/*
 * Walks the entry list of an EnumTypeCollection by index and copies each entry's Value into
 * Current.
 */
using System;
using System.Collections.Generic;

internal sealed class EnumValueEnumerator<TEnum> : IEnumerator<TEnum>
    where TEnum : new()
{
    private TEnum _current;
    private readonly EnumTypeCollection<TEnum> _enumObject;
    private int _position;

    public EnumValueEnumerator(EnumTypeCollection<TEnum> enumObject)
    {
        Guard.ValidateNotNull(enumObject, nameof(enumObject), false);
        _enumObject = enumObject;
        // The enumerator starts before the first entry, so MoveNext must be called before Current
        // is read. Until then Current is default(TEnum).
        _position = -1;
    }

    public TEnum Current => _current;

    object System.Collections.IEnumerator.Current => _current;

    public EnumTypeCollection<TEnum> GetSource() => _enumObject;

    public void Dispose()
    {
        DisposeCore(disposing: true);
        GC.SuppressFinalize(this);
    }

    public bool MoveNext()
    {
        // Once past the end, the position keeps growing and every later call still returns false.
        _position += 1;

        if (_position >= _enumObject.GetEntries().Count)
            return false;
        else
            _current = _enumObject.GetEntries()[_position].Value;

        return true;
    }

    public void Reset()
    {
        // Reset does not clear Current, which keeps the last value read.
        _position = -1;
    }

    protected void DisposeCore(bool disposing)
    {
    }
}
