/*
 * Byte flags with the same values as OpcNameAttributes, combining to 0x3.
 */
using System;
namespace Opc.DaldaNix
{
	[Flags]
	internal enum OpcNodeIdAttributes
		: Byte
	{
		None = 0x0,

		Fixed = 0x1,

		Placeholder = 0x2
    }
}
