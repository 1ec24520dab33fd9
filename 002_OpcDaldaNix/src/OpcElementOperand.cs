/*
 * Wraps an ElementOperand so its index, stored as an unsigned value, is set and read as an int,
 * and exposes the wrapped operand through IOpcContainer.
 */
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcElementOperand : OpcFilterOperand, IOpcContainer<ElementOperand>
    {
        #region Constructors

        public OpcElementOperand(int index)
            : this() {
            // Writes through the content created by the chained private constructor, so the index
            // lands in a fresh operand.
            SetIndex(index);
        }

        internal OpcElementOperand(ElementOperand content)
            : base(content) {
            ArgumentValidator.NotNull(content, nameof(content), useInEquals: false);
            this.content = content;
        }

        private OpcElementOperand()
            : this(new ElementOperand()) {
        }

        #endregion

        #region Interface IOpcContainer<ElementOperand>

        ElementOperand IOpcContainer<ElementOperand>.Content => content;

        #endregion

        #region Public Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ElementOperand content;

        public int Index => (int)content.Index;

        #endregion

        #region Private Methods

        /// <summary>
        /// Casts int to uint; in an unchecked context -1 becomes 4294967295, and Index casts it
        /// back to -1.
        /// </summary>
        private void SetIndex(int value) => content.Index = (uint)value;

        #endregion
    }
}
