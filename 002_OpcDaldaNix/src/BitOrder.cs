// The callers name the bit order ByteOrder; that name points at BitOrder.
global using ByteOrder = Opc.DaldaNix.BitOrder;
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
