using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua.Export;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA nodeset model.
    /// </summary>
    [DebuggerDisplay("Model = {Name}, Uri = {UriValue}, Version = {VersionValue}")]
    public partial class OpcModel : IOpcContainer<ModelTableEntry>
    {
        /// <summary>
        /// Returns an enumerable which can be used to iterate over the specified
        /// <see cref="ModelTableEntry"/> objects.
        /// </summary>
        /// <param name="modelTableEntryArr">
        /// An array of <see cref="ModelTableEntry"/> objects to iterate over.
        /// </param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> instance which allows iterating over
        /// all <see cref="OpcModel"/> objects composed from the specified
        /// <see cref="ModelTableEntry"/> objects.
        /// </returns>
        internal static IEnumerable<OpcModel> Enumerate(ModelTableEntry[] modelTableEntryArr)
        {
            // A null or empty array yields an empty sequence instead of throwing.
            if (modelTableEntryArr == null || modelTableEntryArr.Length == 0)
            {
                yield break;
            }

            for (int index = 0; index < modelTableEntryArr.Length; index++)
            {
                ModelTableEntry modelTableEntry = modelTableEntryArr[index];
                // Null entries are skipped, so the number of models can be less than the array
                // length.
                if (modelTableEntry == null)
                {
                    continue;
                }

                // Each call creates new OpcModel instances; results are not cached between
                // enumerations.
                yield return new OpcModel(modelTableEntryArr[index]);
            }
        }
    }
}
