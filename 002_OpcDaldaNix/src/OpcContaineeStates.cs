/*
 * Byte-backed flags whose seven states each use one bit, so they combine: Initialized with Created
 * gives 0x05.
 */
using System;
namespace Opc.DaldaNix
{
	[Flags]
    public enum OpcContaineeStates
        : Byte
    {
        None = 0x00,

        Initialized = 0x01,

		InitializedByString = 0x02,

		Created = 0x04,

        AwaitingWrapper = 0x08,

        AwaitingProxy = 0x10,

        Wrapped = 0x20,

        Proxied = 0x40
    }
}
