/*
 * Int32 flags where each permission is its own bit, from 1 up to 65536, so grants combine by OR:
 * Browse with Read gives 33, and None is zero.
 */
using System;
namespace Opc.DaldaNix
{
    [Flags]
    public enum OpcPermissions
        : Int32
    {
        None = 0,
        Browse = 1,
        ReadRolePermissions = 2,
        WriteAttribute = 4,
        WriteRolePermissions = 8,
        WriteHistorizing = 16,
        Read = 32,
        Write = 64,
        ReadHistory = 128,
        InsertHistory = 256,
        ModifyHistory = 512,
        DeleteHistory = 1024,
        ReceiveEvents = 2048,
        Call = 4096,
        AddReference = 8192,
        RemoveReference = 16384,
        DeleteNode = 32768,
        AddNode = 65536
    }
}
