namespace Opc.DaldaNix
{
	/// <summary>
	/// LittleEndian is the zero member, so default(ByteOrder) selects it.
	/// </summary>
	internal enum ByteOrder
	{
		LittleEndian,
		BigEndian
	}
}
