using System;

namespace Opc.DaldaNix
{
    public partial class OpcNodeId
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether the identifier is fixed: it was given for the node and
        /// is kept as it stands.
        /// </summary>
        internal Boolean IsFixed => this.IsFlagOneSet();

        /// <summary>
        /// Gets a value indicating whether the identifier is a placeholder that the node manager
        /// replaces by a new identifier.
        /// </summary>
        internal Boolean IsPlaceholder => this.IsFlagTwoSet();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class that wraps the
        /// identifier, marked as fixed (see <see cref="IsFixed"/>) when <paramref name="isFixed"/>
        /// is set.
        /// </summary>
        /// <param name="wrapped">
        /// An <see cref="Opc.Ua.NodeId"/> object that specifies the node.
        /// </param>
        /// <param name="path">
        /// An <see cref="OpcNamePath"/> object that specifies the path hierarchy.
        /// </param>
        /// <param name="isFixed">
        /// A value indicating whether the identifier is fixed.
        /// </param>
        internal OpcNodeId(Opc.Ua.NodeId wrapped, OpcNamePath path, Boolean isFixed)
            : this(wrapped, path)
        {
            if (isFixed)
            {
                this.SetFlagOne();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Compares two node identifiers using the specified comparison: identifiers equal under
        /// the comparison sort alike, all others in the order of <see cref="CompareTo(OpcNodeId)"/>.
        /// </summary>
        /// <param name="first">The first node identifier.</param>
        /// <param name="second">The second node identifier.</param>
        /// <param name="comparisonType">One of the <see cref="OpcNodeIdComparison"/> values.</param>
        /// <returns>
        /// A signed number indicating the relative values of <paramref name="first"/> and
        /// <paramref name="second"/>.
        /// </returns>
        public static Int32 Compare(OpcNodeId first, OpcNodeId second, OpcNodeIdComparison comparisonType)
        {
            if (OpcNodeId.Equals(first, second, comparisonType))
            {
                return 0;
            }

            if (null == (object)first)
            {
                return -1;
            }

            Int32 result = first.CompareTo(second);
            return result != 0 ? result : String.CompareOrdinal(first.ToString(), second.ToString());
        }

        /// <summary>
        /// Marks the identifier as fixed (see <see cref="IsFixed"/>).
        /// </summary>
        internal OpcNodeId AsFixed() => this.SetFlagOne();

        /// <summary>
        /// Marks the identifier as a placeholder (see <see cref="IsPlaceholder"/>).
        /// </summary>
        internal OpcNodeId AsPlaceholder() => this.SetFlagTwo();

        #endregion
    }
}
