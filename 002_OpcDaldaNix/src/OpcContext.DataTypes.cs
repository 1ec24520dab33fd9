using System;

namespace Opc.DaldaNix
{
    public partial class OpcContext
    {
        #region Methods

        /// <summary>
        /// Gets the data type information of the data type identifier, resolved against the
        /// namespaces of this context (see <see cref="OpcData.GetTypeInfo(OpcNodeId)"/>).
        /// </summary>
        internal OpcDataTypeInfo GetDataType(OpcNodeId typeId)
        {
            return OpcData.GetTypeInfo(typeId.Resolve(this));
        }

        /// <summary>
        /// Gets the data type information of the underlying type (see
        /// <see cref="OpcData.GetTypeInfo(Type)"/>).
        /// </summary>
        internal OpcDataTypeInfo GetDataType(Type underlyingType)
        {
            return OpcData.GetTypeInfo(underlyingType);
        }

        #endregion
    }
}
