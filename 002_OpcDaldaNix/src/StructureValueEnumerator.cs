/*
 * Enumerates the Value of each entry in the EnumValues<T> field list in list order, starting
 * before the first entry at index -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class StructureValueEnumerator<T> : IEnumerator<T> where T : new()
{
    private T m_current;
    private EnumValues<T> m_values;
    private int m_index;

    public StructureValueEnumerator(EnumValues<T> values)
    {
        ArgumentGuard.NotNull(values, ResourceStringCache.Lookup(414896298), false);

        m_values = values;
        m_index = -1;
    }

    public T Current
    {
        get { return m_current; }
    }

    object IEnumerator.Current
    {
        get { return m_current; }
    }

    public EnumValues<T> GetFieldSet()
    {
        return m_values;
    }

    public void Dispose()
    {
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }

    public bool MoveNext()
    {
        m_index++;

        // The count is read on every call, so entries added during enumeration are still reached.
        // Past the end, Current keeps the last value, and Reset rewinds the index without clearing
        // it.
        if (m_index >= m_values.GetFields().Count)
        {
            return false;
        }

        m_current = m_values.GetFields()[m_index].Value;
        return true;
    }

    public void Reset()
    {
        m_index = -1;
    }

    protected void DisposeCore(bool disposing)
    {
    }
}
