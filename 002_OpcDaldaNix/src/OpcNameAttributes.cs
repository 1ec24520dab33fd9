/*
 * Byte flags where Fixed and Placeholder combine to 0x3.
 */
using System;
namespace Opc.DaldaNix
{
	[Flags]
	internal enum OpcNameAttributes
		: Byte
	{
		None = 0x0,

		Fixed = 0x1,

		Placeholder = 0x2
	}
}
