/*
 * Turns an array of model table entries into OpcModel wrappers, one for each non-null entry, built
 * lazily as the sequence is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;
using Opc.Ua.Export;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Model = {Name}, Uri = {UriValue}, Version = {VersionValue}")]
    public partial class OpcModel : IOpcContainer<ModelTableEntry>, IOpcContainer
    {
        private static IEnumerable<OpcModel> CreateRequiredModels(ModelTableEntry[] models)
        {
            // A null or empty array gives an empty sequence instead of throwing.
            if (models == null || models.Length == 0) yield break;

            for (int i = 0; i < models.Length; i++)
            {
                // Null slots are skipped, so [a, null, b] produces two models, for a and b.
                if (models[i] == null) continue;
                yield return new OpcModel(models[i]);
            }
        }
    }
}
