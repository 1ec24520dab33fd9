using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the parameter of request to read the history details of a node.
    /// </summary>
    public abstract class OpcReadHistoryDetails : IOpcContainer<HistoryReadDetails>
    {
        #region Fields

        private HistoryReadDetails content;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadHistoryDetails"/> class.
        /// </summary>
        /// <param name="content">
        /// An <see cref="HistoryReadDetails"/> containing the details parameter.
        /// </param>
        internal OpcReadHistoryDetails(HistoryReadDetails content)
        {
            // Content must not be null. Derived classes keep their own typed reference to the same
            // object, so both views share one state.
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.content = content;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying content.
        /// </summary>
        /// <value>
        /// The underlying <see cref="HistoryReadDetails"/>.
        /// </value>
        HistoryReadDetails IOpcContainer<HistoryReadDetails>.Content => this.content;

        /// <summary>
        /// Gets the underlying content.
        /// </summary>
        /// <value>
        /// The underlying <see cref="HistoryReadDetails"/>.
        /// </value>
        Object IOpcContainer.Content => this.content;

        #endregion

    }
}
