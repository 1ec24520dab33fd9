using System;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about reading the value of a variable node.
    /// </summary>
    /// <typeparam name="T">The type of the variable node whose value is read.</typeparam>
    /// <seealso cref="OpcReadAttributeValueContext{T}" />
    public class OpcReadVariableValueContext<T> : OpcReadAttributeValueContext<T> where T : OpcVariableNode
    {
        #region Private Fields

        /// <summary>
        /// Stored as given when the context is created; the getter returns this same value.
        /// </summary>
        private readonly Opc.Ua.NumericRange range;

        #endregion

        #region Internal Constructors

        internal OpcReadVariableValueContext(IOpcApplicationInstance applicationInstance, Opc.Ua.ISystemContext systemContext, T targetNode, Opc.Ua.NumericRange indexRange)
            : base(applicationInstance, systemContext, targetNode)
        {
            // The base class keeps the node and contexts; only the range is stored here.
            range = indexRange;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the range of values to reads.
        /// </summary>
        [CLSCompliant(false)]
        public Opc.Ua.NumericRange Range
        {
            get { return range; }
        }

        #endregion
    }
}
