using System.Collections.Generic;

namespace Opc.DaldaNix {
    /// <summary>
    ///   Represents information about an OPC UA data type.
    /// </summary>
    public abstract class OpcDataTypeInfo : IOpcType, IOpcDataTypeInfo {
        /// <summary>
        /// The base type exposes no fields; the iterator yields nothing, so callers always see an
        /// empty sequence.
        /// </summary>
        IEnumerable<OpcDataFieldInfo> IOpcDataTypeInfo.GetFields() {
            yield break;
        }
    }
}
