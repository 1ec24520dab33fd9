/*
 * Exposes read and write methods for each data type, so callers work with concrete types instead
 * of object. Every typed read goes through Read<T>, which returns the value only when it already
 * has exactly the requested type and otherwise throws OpcException with BadTypeMismatch. Overloads
 * without an attribute read the Value attribute. Every write passes its value to WriteNode and
 * returns the result through status. ReadNodeAsString instead accepts any value and renders it as
 * text.
 */
using System;
using Opc.Ua;
using Opc.DaldaNix;

namespace Opc.DaldaNix.Client.LabView
{
    // This partial class provides explicitly type safe methods for reading and writing values.
    public partial class OpcClient
	{
		#nullable enable

		#region Boolean
		/// <summary>
		/// A read succeeds only when the node holds a boxed bool, or a bool[] for the array
		/// overloads. A null value is not a bool, so it also throws BadTypeMismatch.
		/// </summary>
		public bool ReadBoolean(string nodeId, out OpcStatus status) => Read<bool>(nodeId, out status);
		public bool ReadBoolean(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<bool>(nodeId, attribute, out status);
		public bool[] ReadBooleanArray(string nodeId, out OpcStatus status) => Read<bool[]>(nodeId, out status);
		public bool[] ReadBooleanArray(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<bool[]>(nodeId, attribute, out status);
		public void WriteBoolean(string nodeId, bool value, out OpcStatus status) => Write<bool>(nodeId, value, out status);
		public void WriteBooleanArray(string nodeId, bool[] value, out OpcStatus status) => Write<bool[]>(nodeId, value, out status);

		#endregion

		#region Byte
		/// <summary>
		/// ReadByteArray also works for ByteString values, because OpcValue.Value hands them out
		/// already converted to byte[]. ReadByte needs a value of exactly type byte.
		/// </summary>
		public byte ReadByte(string nodeId, out OpcStatus status) => Read<byte>(nodeId, out status);
		public byte ReadByte(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<byte>(nodeId, attribute, out status);
		public byte[] ReadByteArray(string nodeId, out OpcStatus status) => Read<byte[]>(nodeId, out status);
		public byte[] ReadByteArray(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<byte[]>(nodeId, attribute, out status);
		public void WriteByte(string nodeId, byte value, out OpcStatus status) => Write<byte>(nodeId, value, out status);
		public void WriteByteArray(string nodeId, byte[] value, out OpcStatus status) => Write<byte[]>(nodeId, value, out status);

		#endregion

		#region Int16
		/// <summary>
		/// No widening or narrowing is done. An Int32 node read through ReadInt16 throws
		/// BadTypeMismatch even when its value, say 7, would fit in a short.
		/// </summary>
		public short ReadInt16(string nodeId, out OpcStatus status) => Read<short>(nodeId, out status);
		public short ReadInt16(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<short>(nodeId, attribute, out status);
		public short[] ReadInt16Array(string nodeId, out OpcStatus status) => Read<short[]>(nodeId, out status);
		public short[] ReadInt16Array(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<short[]>(nodeId, attribute, out status);
		public void WriteInt16(string nodeId, short value, out OpcStatus status) => Write<short>(nodeId, value, out status);
		public void WriteInt16Array(string nodeId, short[] value, out OpcStatus status) => Write<short[]>(nodeId, value, out status);

		#endregion

		#region Int32
		/// <summary>
		/// The array overloads need an actual int[] instance; a value of another collection type
		/// holding ints fails the type test.
		/// </summary>
		public int ReadInt32(string nodeId, out OpcStatus status) => Read<int>(nodeId, out status);
		public int ReadInt32(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<int>(nodeId, attribute, out status);
		public int[] ReadInt32Array(string nodeId, out OpcStatus status) => Read<int[]>(nodeId, out status);
		public int[] ReadInt32Array(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<int[]>(nodeId, attribute, out status);
		public void WriteInt32(string nodeId, int value, out OpcStatus status) => Write<int>(nodeId, value, out status);
		public void WriteInt32Array(string nodeId, int[] value, out OpcStatus status) => Write<int[]>(nodeId, value, out status);

		#endregion

		#region Int64
		/// <summary>
		/// Reading a 32-bit node here throws, because a boxed int is not a long. Pick the method
		/// that matches the node's own data type.
		/// </summary>
		public long ReadInt64(string nodeId, out OpcStatus status) => Read<long>(nodeId, out status);
		public long ReadInt64(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<long>(nodeId, attribute, out status);
		public long[] ReadInt64Array(string nodeId, out OpcStatus status) => Read<long[]>(nodeId, out status);
		public long[] ReadInt64Array(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<long[]>(nodeId, attribute, out status);
		public void WriteInt64(string nodeId, long value, out OpcStatus status) => Write<long>(nodeId, value, out status);
		public void WriteInt64Array(string nodeId, long[] value, out OpcStatus status) => Write<long[]>(nodeId, value, out status);

		#endregion

		#region UInt16
		/// <summary>
		/// Signed and unsigned types do not mix: a node holding a short fails ReadUInt16, and a
		/// node holding a ushort fails ReadInt16.
		/// </summary>
		public ushort ReadUInt16(string nodeId, out OpcStatus status) => Read<ushort>(nodeId, out status);
		public ushort ReadUInt16(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<ushort>(nodeId, attribute, out status);
		public ushort[] ReadUInt16Array(string nodeId, out OpcStatus status) => Read<ushort[]>(nodeId, out status);
		public ushort[] ReadUInt16Array(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<ushort[]>(nodeId, attribute, out status);
		public void WriteUInt16(string nodeId, ushort value, out OpcStatus status) => Write<ushort>(nodeId, value, out status);
		public void WriteUInt16Array(string nodeId, ushort[] value, out OpcStatus status) => Write<ushort[]>(nodeId, value, out status);

		#endregion

		#region UInt32
		/// <summary>
		/// The value passed to WriteUInt32 is boxed as uint, and this class does no conversion to
		/// the node's type before calling WriteNode.
		/// </summary>
		public uint ReadUInt32(string nodeId, out OpcStatus status) => Read<uint>(nodeId, out status);
		public uint ReadUInt32(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<uint>(nodeId, attribute, out status);
		public uint[] ReadUInt32Array(string nodeId, out OpcStatus status) => Read<uint[]>(nodeId, out status);
		public uint[] ReadUInt32Array(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<uint[]>(nodeId, attribute, out status);
		public void WriteUInt32(string nodeId, uint value, out OpcStatus status) => Write<uint>(nodeId, value, out status);
		public void WriteUInt32Array(string nodeId, uint[] value, out OpcStatus status) => Write<uint[]>(nodeId, value, out status);

		#endregion

		#region UInt64
		/// <summary>
		/// After any write, check status, since Write&lt;T&gt; reports the WriteNode result only
		/// through it.
		/// </summary>
		public ulong ReadUInt64(string nodeId, out OpcStatus status) => Read<ulong>(nodeId, out status);
		public ulong ReadUInt64(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<ulong>(nodeId, attribute, out status);
		public ulong[] ReadUInt64Array(string nodeId, out OpcStatus status) => Read<ulong[]>(nodeId, out status);
		public ulong[] ReadUInt64Array(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<ulong[]>(nodeId, attribute, out status);
		public void WriteUInt64(string nodeId, ulong value, out OpcStatus status) => Write<ulong>(nodeId, value, out status);
		public void WriteUInt64Array(string nodeId, ulong[] value, out OpcStatus status) => Write<ulong[]>(nodeId, value, out status);

		#endregion

		#region Single
		/// <summary>
		/// ReadSingle fails on a node holding a double, and ReadDouble fails on one holding a
		/// float, because the boxed types differ.
		/// </summary>
		public float ReadSingle(string nodeId, out OpcStatus status) => Read<float>(nodeId, out status);
		public float ReadSingle(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<float>(nodeId, attribute, out status);
		public float[] ReadSingleArray(string nodeId, out OpcStatus status) => Read<float[]>(nodeId, out status);
		public float[] ReadSingleArray(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<float[]>(nodeId, attribute, out status);
		public void WriteSingle(string nodeId, float value, out OpcStatus status) => Write<float>(nodeId, value, out status);
		public void WriteSingleArray(string nodeId, float[] value, out OpcStatus status) => Write<float[]>(nodeId, value, out status);

		#endregion

		#region Double
		/// <summary>
		/// The attribute overloads can read any attribute, as long as its value has the requested
		/// type.
		/// </summary>
		public double ReadDouble(string nodeId, out OpcStatus status) => Read<double>(nodeId, out status);
		public double ReadDouble(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<double>(nodeId, attribute, out status);
		public double[] ReadDoubleArray(string nodeId, out OpcStatus status) => Read<double[]>(nodeId, out status);
		public double[] ReadDoubleArray(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<double[]>(nodeId, attribute, out status);
		public void WriteDouble(string nodeId, double value, out OpcStatus status) => Write<double>(nodeId, value, out status);
		public void WriteDoubleArray(string nodeId, double[] value, out OpcStatus status) => Write<double[]>(nodeId, value, out status);

		#endregion

		#region String
		/// <summary>
		/// A null node value fails the type test, so ReadString throws BadTypeMismatch instead of
		/// returning null. WriteString and WriteStringArray, by contrast, accept null.
		/// </summary>
		public string ReadString(string nodeId, out OpcStatus status) => Read<string>(nodeId, out status);
		public string ReadString(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<string>(nodeId, attribute, out status);
		public string[] ReadStringArray(string nodeId, out OpcStatus status) => Read<string[]>(nodeId, out status);
		public string[] ReadStringArray(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<string[]>(nodeId, attribute, out status);
		public void WriteString(string nodeId, string? value, out OpcStatus status) => Write<string?>(nodeId, value, out status);
		public void WriteStringArray(string nodeId, string?[]? value, out OpcStatus status) => Write<string?[]?>(nodeId, value, out status);

		#endregion

		/// <summary>
		/// The read value must be an OpcNodeId, for instance from an attribute whose value is a
		/// node id. The method returns that id's ToString text.
		/// </summary>
		public string ReadNodeIdAsString(string nodeId, out OpcStatus status) => Read<OpcNodeId>(nodeId, out status).ToString();
		public string ReadNodeIdAsString(string nodeId, OpcAttribute attribute, out OpcStatus status) => Read<OpcNodeId>(nodeId, attribute, out status).ToString();

		public string? ReadNodeAsString(string nodeId, out OpcStatus status) => ReadNodeAsString(nodeId, OpcAttribute.Value, out status);

		/// <summary>
		/// Never throws for a type mismatch. Whatever the read returns goes through ToStringStatic:
		/// numbers, dates and node ids become plain text, other values become JSON, and a null
		/// value gives null.
		/// </summary>
		public string? ReadNodeAsString(string nodeId, OpcAttribute attribute, out OpcStatus status)
		{
			var opcValue = ReadNode(nodeId, attribute);

			// Status is handed back before the conversion, so the caller gets it whatever the
			// value turns out to be.
			status = opcValue.Status;

			return ToStringStatic(opcValue.Value);
		}
    #nullable disable
    }
}
