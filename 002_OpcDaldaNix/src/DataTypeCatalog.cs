/*
 * Lazily yields data type infos: first those that this.Q returns for the namespace, then one per
 * type-system tuple, built by aKJBQ.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
  internal sealed partial class DataTypeCatalog : OpcDataTypeDictionary
  {
    [DebuggerHidden]
    private IEnumerable<OpcDataTypeInfo> EnumerateDataTypes(OpcNamespace namespaceInfo)
    {
      foreach (OpcDataTypeInfo typeInfo in this.Q(namespaceInfo))
        yield return typeInfo;
      // TypeSystem must be a StandardDataTypeSystem, or the cast fails here, after the first
      // loop's items have already been yielded.
      foreach ((OpcNodeId dataParentId, string displayName, object opcValue, OpcNodeId[] opcDataTypeIds) in ((StandardDataTypeSystem) this.TypeSystem).Q())
      {
        IEnumerable<OpcEncoding> opcEncodings = this.Q((IEnumerable<OpcNodeId>) opcDataTypeIds);
        yield return this.aKJBQ(dataParentId, (OpcName) displayName, opcValue, opcEncodings);
      }
    }
  }
}
