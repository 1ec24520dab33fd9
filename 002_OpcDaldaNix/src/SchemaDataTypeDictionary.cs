/*
 * Lazily lists a dictionary's data type infos: first whatever Q yields for the client, then one
 * JKJBQ result for each non-null entry in ado.Items.
 */
using System.Collections.Generic;
using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal partial class SchemaDataTypeDictionary : OpcDataTypeDictionary, IOpcContainer<TypeDictionary>
{
    private IEnumerable<OpcDataTypeInfo> EnumerateTypes(OpcClient client)
    {
        foreach(var info in Q(client))
        {
            yield return info;
        }

        var model = ado.Items;
        // A null Items array adds nothing more, and null entries are skipped rather than passed to
        // JKJBQ.
        if(model != null)
        {
            for(int i = 0; i < model.Length; i++)
            {
                var description = model[i];
                if(description != null)
                {
                    yield return JKJBQ(description);
                }
            }
        }
        yield break;
    }
}
