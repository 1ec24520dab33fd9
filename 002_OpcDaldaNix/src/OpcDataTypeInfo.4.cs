/*
 * GetFields yields an empty sequence of fields.
 */
namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using Opc.Ua;

    public abstract partial class OpcDataTypeInfo : IOpcType, IOpcDataTypeInfo
    {
        private IEnumerable<OpcDataFieldInfo> GetFields()
        {
            yield break;
        }
    }
}
