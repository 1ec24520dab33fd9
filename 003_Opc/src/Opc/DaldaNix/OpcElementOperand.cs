using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Specifies a reference to an element in the <code><see cref="Opc.DaldaNix.OpcFilterOperand.Elements"/></code> array.
	/// </summary>
	/// <remarks>
	///     The elements shall only refer to previous elements in the array.
	///     The array shall not contain cyclic references.
	/// </remarks>
	public class OpcElementOperand : OpcFilterOperand, IOpcContainer<global::Opc.Ua.ElementOperand>
	{
		/// <summary>
		/// Hidden from the editor and debugger. The wrapped stack object is reached only through
		/// the IOpcContainer interface.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly global::Opc.Ua.ElementOperand content;

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcElementOperand"/> class with the
		///     <paramref name="index"/> of the operand.
		/// </summary>
		/// <param name="index">
		///     The index of the operand.
		/// </param>
		public OpcElementOperand(Int32 index) : this()
		{
			// The index is stored unsigned. A negative value wraps around (-1 becomes 4294967295),
			// and Index casts it back to -1.
			SetIndex(index);
		}

		internal OpcElementOperand(global::Opc.Ua.ElementOperand content)
			: base(content)
		{
			Guard.ThrowIfNullDeep(content, nameof(content), false);

			this.content = content;
		}

		/// <summary>
		/// Always starts from a fresh stack operand, so content is never null in instances built
		/// this way.
		/// </summary>
		private OpcElementOperand()
			: this(new global::Opc.Ua.ElementOperand())
		{ }

		#region Public Properties

		global::Opc.Ua.ElementOperand IOpcContainer<global::Opc.Ua.ElementOperand>.Content => this.content;

		/// <summary>
		///     Gets the index of the element in the array.
		/// </summary>
		public Int32 Index => (Int32)this.content.Index;

		#endregion Public Properties

		#region Private Methods

		private void SetIndex(Int32 value)
		{
			this.content.Index = (UInt32)value;
		}

		#endregion Private Methods
	}
}
