/*
 * Change flags for a subscription and its items. Each member is its own bit, so several changes
 * combine with bitwise OR.
 */
using System;

namespace Opc.DaldaNix.Client
{
    [Flags]
    public enum OpcSubscriptionChanges
    {
        /// <summary>
        /// None is zero, meaning no bit is set.
        /// </summary>
        None = 0,
        Created = 1,
        Deleted = 2,
        Modified = 4,
        ItemsAdded = 8,
        ItemsRemoved = 16,
        ItemsCreated = 32,
        ItemsDeleted = 64,
        ItemsModified = 128,
    }
}
