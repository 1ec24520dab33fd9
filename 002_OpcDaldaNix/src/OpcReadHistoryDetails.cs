/*
 * Abstract base that holds the stack's history-read details object and hands it out through the
 * generic and the untyped container interfaces, both returning the same instance.
 */
#region Using Directives

using Opc.Ua;


#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents details describing the reading of an OPC UA node's history.
    /// </summary>
    public abstract class OpcReadHistoryDetails : IOpcContainer<HistoryReadDetails>
    {
        #region Private Fields

        private readonly HistoryReadDetails m_content;

        #endregion

        #region Internal Constructors

        internal OpcReadHistoryDetails(HistoryReadDetails content)
        {
            ArgumentValidator.NotNull(content, nameof(content), false);

            // Derived classes pass their typed details object here and keep their own reference to
            // it, so settings made through either reference change one request object.
            m_content = content;
        }

        #endregion

        #region IOpcContainer<T> Members

        HistoryReadDetails IOpcContainer<HistoryReadDetails>.Content
        {
            get { return m_content; }
        }

        #endregion

        #region IOpcContainer Members

        object IOpcContainer.Content
        {
            get { return m_content; }
        }

        #endregion
    }
}
