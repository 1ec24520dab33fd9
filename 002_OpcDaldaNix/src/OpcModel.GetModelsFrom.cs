/*
 * Turns an array of model table entries into OpcModel wrappers, one per entry, and yields nothing
 * for a null or empty array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua.Export;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A model representation from a collection witin a namespace.
    /// </summary>
    [DebuggerDisplay("Model = {Name}, Uri = {UriValue}, Version = {VersionValue}")]
    public partial class OpcModel : IOpcContainer<ModelTableEntry>, IOpcContainer
    {
        private static IEnumerable<OpcModel> GetModelsFrom(ModelTableEntry[] models)
        {
            if (models == null || models.Length == 0)
                yield break;

            for (Int32 i = 0; i < models.Length; i++)
            {
                // Null entries are skipped rather than wrapped.
                if (models[i] == null)
                    continue;

                yield return new OpcModel(models[i]);
            } // FOREACH
        }
    }
}
