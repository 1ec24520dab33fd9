/*
 * Bit flags for subscription changes. Each member is a distinct power of two, so several combine
 * into one value; for example, Created | ItemsAdded = 9.
 */
using System;

namespace Opc.DaldaNix.Client
{
    [Flags]
    public enum OpcSubscriptionChanges
    {
        None = 0,

        Created = 1,

        Deleted = 2,

        Modified = 4,

        ItemsAdded = 8,

        ItemsRemoved = 16,

        ItemsCreated = 32,

        ItemsDeleted = 64,

        ItemsModified = 128
    }
}
