using System;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents an encoding, or data type encoding, mask
	/// </summary>
	public class OpcEncodingMask
	{
		/// <summary>
		/// Cached lazily without locking; the getter may build more than one instance if threads
		/// race.
		/// </summary>
		private static volatile OpcEncodingMask @default;
		private readonly OpcEncodingMaskKind kind;
		private readonly Int32 sizeInBits;

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEncodingMask"/> class with
		///     the <paramref name="kind"/>.
		/// </summary>
		/// <param name="kind">
		///     One of the <see cref="OpcEncodingMaskKind"/> values indicating the kind of
		///     the encoding mask.
		/// </param>
		public OpcEncodingMask(OpcEncodingMaskKind kind)
		{
			this.kind = kind;
			// -1 marks the bit size as not determined. Size then reports -1 as well.
			this.sizeInBits = -1;
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEncodingMask"/> class with
		///     the <paramref name="kind"/> and <paramref name="sizeInBits"/>.
		/// </summary>
		/// <param name="kind">
		///     One of the <see cref="OpcEncodingMaskKind"/> values indicating the kind of
		///     the encoding mask.
		/// </param>
		/// <param name="sizeInBits">
		///     The size in bits of the mask.
		/// </param>
		/// <remarks>
		///     The <paramref name="sizeInBits"/> - value will be limited to the range from -1 to 64.
		/// </remarks>
		public OpcEncodingMask(OpcEncodingMaskKind kind, Int32 sizeInBits)
			: this(kind)
		{
			// Clamped into the range -1 to 64. For example, 100 becomes 64 and -5 becomes -1.
			this.sizeInBits = Math.Max(Math.Min(sizeInBits, 64), -1);
		}

		#region Public Properties

		/// <summary>
		///     Gets the single instance of the default <code><see cref="OpcEncodingMask"/></code>.
		/// </summary>
		/// <value>
		///     An <code><see cref="OpcEncodingMask"/></code> instance whose
		///     <code><see cref="OpcEncodingMask.Kind"/></code> is set to
		///     <code><see cref="OpcEncodingMaskKind.Explicit"/></code> and
		///     <code><see cref="OpcEncodingMask.SizeInBits"/></code> to <code>32</code>.
		/// </value>
		public static OpcEncodingMask Default
		{
			get
			{
				if (@default == null)
				{
					@default = new OpcEncodingMask(OpcEncodingMaskKind.Explicit, 32);
				}

				return @default;
			}
		}

		/// <summary>
		///     Gets the <code><see cref="OpcEncodingMaskKind"/></code> of the encoding mask.
		/// </summary>
		/// <value>
		///     One of the <code><see cref="OpcEncodingMaskKind"/></code> values that indicates
		///     is used to represent the encoding mask.
		/// </value>
		public OpcEncodingMaskKind Kind => this.kind;

		/// <summary>
		///     Gets the size in bytes using the encoding mask this instance represents.
		/// </summary>
		/// <value>
		///     An <code><see cref="Int32"/></code> representing the size in bytes of the
		///     encoding mask or if the bit size is not determined returns <code>-1</code>.
		/// </value>
		public Int32 Size
		{
			get
			{
				var sizeInBits = this.SizeInBits;

				if (sizeInBits == -1)
				{
					return -1;
				}

				// Rounds up to whole bytes. For example, 32 bits give 4 bytes, 1 bit gives 1 byte,
				// and 0 bits give 0 bytes.
				const Double scale = 1.0 / 8.0;
				return (Int32)Math.Ceiling(sizeInBits * scale);
			}
		}

		/// <summary>
		///     Gets the size in bits using the encoding mask this instance represents.
		/// </summary>
		/// <value>
		///     An <code><see cref="Int32"/></code> representing the size in bits of the
		///     encoding mask or if the bit size is not determined returns <code>-1</code>.
		/// </value>
		public Int32 SizeInBits => this.sizeInBits;
		#endregion
	}
}
