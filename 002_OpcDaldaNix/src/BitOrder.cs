namespace Opc.DaldaNix
{
	/// <summary>
	/// LittleEndian is the zero member, so default(BitOrder) selects it.
	/// </summary>
	internal enum BitOrder
	{
		LittleEndian,
		BigEndian
	}
}
