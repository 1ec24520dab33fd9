using System;

namespace Opc.DaldaNix
{
    public partial class OpcContext
    {
        #region Properties

        /// <summary>
        /// Gets the type system of the client that owns this context (null when a client does not
        /// own it).
        /// </summary>
        internal Client.OpcClientNodeTypeSystem TypeSystem
        {
            get { return (this.Owner as Client.OpcClient)?.GetNodeTypeSystem() as Client.OpcClientNodeTypeSystem; }
        }

        #endregion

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
