using Opc.Ua.Com;

namespace Opc.DaldaNix.Client.Classic
{
    /// <summary>
    /// Represents the Windows identity used to connect to the host of an OPC Classic server.
    /// </summary>
    public class OpcClassicIdentity : IOpcContainer<UserIdentity>, IOpcContainer
    {
        #region Private Fields

        private readonly UserIdentity content;

        #endregion

        #region Constructors

        public OpcClassicIdentity(string userName, string password)
            : this(null, userName, password)
        {
        }

        public OpcClassicIdentity(string domain, string userName, string password)
        {
            this.content = new UserIdentity(domain, userName, password);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the domain of the user.
        /// </summary>
        public string Domain => this.content.Domain;

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        public string UserName => this.content.UserName;

        UserIdentity IOpcContainer<UserIdentity>.Content => this.content;

        object IOpcContainer.Content => this.content;

        #endregion
    }
}
