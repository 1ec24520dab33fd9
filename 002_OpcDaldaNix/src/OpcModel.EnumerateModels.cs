/*
 * Lazily wraps each non-null entry of a model table array in a new OpcModel, keeping array order.
 * A null or empty array yields nothing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua.Export;

namespace Opc.DaldaNix
{
	[DebuggerDisplay("Model = {Name}, Uri = {UriValue}, Version = {VersionValue}")]
	public partial class OpcModel : IOpcContainer<ModelTableEntry>, IOpcContainer
	{
		private IEnumerable<OpcModel> EnumerateModels(ModelTableEntry[] entries)
		{
			if (entries != null && entries.Length != 0)
			{
				for (int i = 0; i < entries.Length; i++)
				{
					if (entries[i] != null)
					{
						yield return new OpcModel(entries[i]);
					}
				}
			}
			yield break;
		}
	}
}
