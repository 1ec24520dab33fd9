/*
 * Lazily lists a structure's field infos: those Q yields, then one G3JBQ result for each non-null
 * field in ace.Fields.
 */
using System.Collections.Generic;
using Opc.Ua;
using Opc.DaldaNix;

internal sealed partial class StructureDataTypeInfo : OpcDataTypeInfo, IOpcContainer<UADataTypeDefinition>
{
    public IEnumerable<OpcDataFieldInfo> Fields
    {
        get
        {
            foreach(var info in Q())
            {
                yield return info;
            }

            var fields = ace.Fields;
            // A null Fields list adds nothing, and null fields are skipped. Because the getter is
            // lazy, each enumeration runs Q and walks the fields again.
            if(fields != null)
            {
                for(int i = 0; i < fields.Count; i++)
                {
                    var field = fields[i];
                    if(field != null)
                    {
                        yield return G3JBQ(field);
                    }
                }
            }
            yield break;
        }
    }
}
