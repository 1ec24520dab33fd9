using System.Collections;
using System.Collections.Generic;
using Opc.Ua;

internal static class OpcAttributeExtensions
{
    /// <summary>
    /// Deferred: nothing is read until enumeration starts, so a null attributes throws on the first
    /// MoveNext, not here. Entries whose value or its e is null are skipped.
    /// </summary>
    public static IEnumerable<Opc.DaldaNix.OpcAttribute> EnumerateAttributes(this Opc.DaldaNix.OpcAttributes attributes)
    {
        foreach (KeyValuePair<ico, ibf> entry in attributes.iiE)
        {
            ibf entryValue = entry.Value;
            Opc.DaldaNix.OpcAttribute attribute;
            if (entryValue == null)
                attribute = null;
            else
                attribute = entryValue.e;
            if (attribute != null)
                yield return attribute;
        }
    }
}
