using System;
using System.Collections.Generic;
using Opc.DaldaNix;

internal partial class DataTypeInfo : IOpcDataTypeInfo
{
	/// <summary>
	/// Retrieves a descriptor for each data member of the type, assigning the bit
	/// offsets that follow the switches of the members before.
	/// </summary>
	/// 
	private static IEnumerable<DataField.MemberDescriptor> GetMemberDescriptors(Type type)
	{
		var bitOffset = 0;
		var members = GetDataMembers(type);

		for (var index = 0; index < members.Length; index++)
		{
			// The descriptor gets the offset reached before its own switch is counted.
			var descriptor = new DataField.MemberDescriptor(members[index], bitOffset);
			var memberSwitch = descriptor.GetSwitch();

			// A switch bit only pushes the offset forward; a bit below the current offset leaves
			// it unchanged. Example: offset 0, switch bit 2 gives next offset 3.
			if (memberSwitch != null && bitOffset <= memberSwitch.Bit)
				bitOffset = memberSwitch.Bit + 1;

			yield return descriptor;
		}
	}
}
