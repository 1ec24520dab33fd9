/*
 * Adds variable details to node info: the value, data type id, value rank, array dimensions, and
 * general and per-user access levels.
 */
using System;

namespace Opc.DaldaNix
{
    public interface IOpcVariableNodeInfo : IOpcNodeInfo
    {
        #region Properties
        OpcArrayDimensions ArrayDimensions { get; }

        OpcAccessLevel AccessLevel { get; }

        OpcNodeId DataTypeId { get; }

        OpcAccessLevel UserAccessLevel { get; }

        Object Value { get; }

        Int32 ValueRank { get; }
        #endregion
    }
}
