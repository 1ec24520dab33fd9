/*
 * Extends IOpcNodeInfo with read-only variable metadata: the value as a plain Object, its data
 * type, value rank, array dimensions, and separate access and user access levels.
 */
using System;
namespace Opc.DaldaNix
{
    /// <summary>
    /// Represent an OPC UA variable node info.
    /// </summary>
    public interface IOpcVariableNodeInfo
        : IOpcNodeInfo
    {
        OpcArrayDimensions ArrayDimensions
        { get; }

        OpcAccessLevel AccessLevel
        { get; }

        OpcNodeId DataTypeId
        { get; }

        OpcAccessLevel UserAccessLevel
        { get; }

        Object Value
        { get; }

        Int32 ValueRank
        { get; }
    }
}
