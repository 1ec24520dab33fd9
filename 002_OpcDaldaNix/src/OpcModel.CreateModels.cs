using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;
using Opc.Ua.Export;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a node model in an <see cref="OpcModelSet" />.
    /// </summary>
    [DebuggerDisplay("Model = {Name}, Uri = {UriValue}, Version = {VersionValue}")]
    public partial class OpcModel: IOpcContainer<ModelTableEntry>
    {
        /// <summary>
        ///     Creates an <see cref="OpcModel" /> for each available entry.
        /// </summary>
        /// <param name="models">
        ///     The model entries to wrap.
        /// </param>
        /// <returns>
        ///     The <see cref="IEnumerable{T}" /> containing all
        ///     <see cref="OpcModel" /> objects.
        /// </returns>
        internal static IEnumerable<OpcModel> CreateModels(ModelTableEntry[] models)
        {
            // A null or empty array yields an empty sequence instead of throwing.
            if (models != null && models.Length > 0)
            {
                for (var i = 0; i < models.Length; i++)
                {
                    var model = models[i];
                    // Null entries are skipped, so the result may hold fewer models than the array
                    // has entries.
                    if (model == null)
                        continue;

                    // Being an iterator, a new OpcModel is created on every enumeration of the
                    // result.
                    yield return new OpcModel(models[i]);
                }
            }
        }
    }
}
