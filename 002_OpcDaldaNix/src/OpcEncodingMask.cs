using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents the encoding mask type of a value and its explicit size.
	/// </summary>
	public partial class OpcEncodingMask
	{
		/// <summary>
		/// Created on first read and cached, with the same first-read race as any lazy static.
		/// </summary>
		private static volatile OpcEncodingMask defaultMask;

		private readonly OpcEncodingMaskKind kind;
		private readonly int sizeInBits;

		/// <summary>
		/// Initializes a new <see cref="OpcEncodingMask"/> instance with the 
		/// specified arguments.
		/// </summary>
		public OpcEncodingMask( OpcEncodingMaskKind kind ) {
			this.kind = kind;
			// A size of -1 means the size is determined automatically.
			this.sizeInBits = -1;
		}


		/// <summary>
		/// Initializes a new <see cref="OpcEncodingMask"/> instance with the 
		/// specified arguments.
		/// </summary>
		public OpcEncodingMask( OpcEncodingMaskKind kind, int sizeInBits ) : this( kind ) { 
			// Clamps to the range -1 to 64. For example, 100 becomes 64 and -5 becomes -1.
			this.sizeInBits = Math.Max( Math.Min( sizeInBits, 64 ), -1 );
		}

		/// <summary>
		/// Returns the default encoding mask.
		/// </summary>
		/// <remarks>
		/// The default encoding mask has the kind <see cref="OpcEncodingMaskKind.Explicit"/> 
		/// and the size 32 bits.
		/// </remarks>
		public static OpcEncodingMask Default {
			get {
				if ( defaultMask == null ) {
					defaultMask = new OpcEncodingMask( OpcEncodingMaskKind.Explicit, 32 );
				}
				return defaultMask;
			}
		}

		/// <summary>
		/// Returns the kind of the encoding mask.
		/// </summary>
		/// <seealso cref="OpcEncodingMaskKind"/>
		/// <seealso cref="OpcEncodingMask.Size"/>
		public OpcEncodingMaskKind Kind => this.kind;


		/// <summary>
		/// Gets the size of the value determined by the mask.
		/// </summary>
		/// <seealso cref="OpcEncodingMaskKind"/>
		/// <seealso cref="OpcEncodingMask.Kind"/>
		/// <remarks>
		/// The size of the mask is calculated by the number of bits divided 
		/// by eight. For example, a size of 32 bits or 64 bits will result
		/// in a size of 4 bytes or 8 bytes.
		/// </remarks>
		public int Size {
			get {
				int sizeInBits = this.SizeInBits;
				if ( sizeInBits == -1 ) {
					return -1;
				}

				// Rounds up to whole bytes. 32 bits gives 4, 12 bits gives 2, and 0 gives 0.
				return (int) Math.Ceiling( sizeInBits / 8.0d );
			}
		}

		/// <summary>
		/// Gets the size of the mask in bits.
		/// </summary>
		/// <seealso cref="OpcEncodingMaskKind"/>
		/// <seealso cref="OpcEncodingMask.Kind"/>
		/// <remarks>
		/// The size of the mask cannot exceed 64 bits. However, you can specify 
		/// a size of -1 bits which results in a automatic determination of the 
		/// size.
		/// </remarks>
		public int SizeInBits => this.sizeInBits;
	}
}
