using System;

namespace Opc.DaldaNix
{
    public partial class OpcName
    {
        /// <summary>
        /// Gets a value indicating whether the name is fixed: it was given for the node and is
        /// kept as it stands.
        /// </summary>
        internal Boolean IsFixed => this.IsFlagOneSet();

        /// <summary>
        /// Marks the name as fixed (see <see cref="IsFixed"/>).
        /// </summary>
        internal OpcName AsFixed() => this.SetFlagOne();

        /// <summary>
        /// Gets a value indicating whether the name is a placeholder that the node manager names.
        /// </summary>
        internal Boolean IsPlaceholder => this.IsFlagTwoSet();
    }
}
