using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;
using Opc.Ua.Export;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a model described by a <see cref="ModelTableEntry"/>.
    /// </summary>
    [DebuggerDisplay("Model = {Name}, Uri = {UriValue}, Version = {VersionValue}")]
    public partial class OpcModel : IOpcContainer<ModelTableEntry>
    {
        #region Internal Methods

        /// <summary>
        /// Creates an <see cref="OpcModel"/> for every non-null entry of the specified <paramref name="entries"/>.
        /// </summary>
        /// <param name="entries">The model table entries to convert.</param>
        /// <returns>The sequence of the created <see cref="OpcModel"/> instances.</returns>
        internal static IEnumerable<OpcModel> ToModels(ModelTableEntry[] entries)
        {
            // Null and empty arrays both give an empty sequence instead of an exception.
            if (entries == null || entries.Length == 0)
                yield break;

            for (int index = 0; index < entries.Length; index++)
            {
                // Null slots are skipped, so the result can be shorter than the array while
                // keeping the order of the entries.
                if (entries[index] != null)
                    yield return new OpcModel(entries[index]);
            }
        }

        #endregion
    }
}
