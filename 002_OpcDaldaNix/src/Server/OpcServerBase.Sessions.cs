using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Server
{
    public abstract partial class OpcServerBase
    {
        #region Public Properties

        /// <summary>
        /// Gets a collection of sessions that are currently managed by the server instance.
        /// </summary>
        /// <value>
        /// An enumerable collection that can be used to iterate all available sessions. A server
        /// that manages no sessions gives an empty collection.
        /// </value>
        public virtual IEnumerable<OpcSession> Sessions
        {
            get { return Enumerable.Empty<OpcSession>(); }
        }

        /// <summary>
        /// Gets a collection of subscriptions that are currently belonging to any session managed by the server instance.
        /// </summary>
        /// <value>
        /// An enumerable collection that can be used to iterate all available subscriptions. A
        /// server that manages no sessions gives an empty collection.
        /// </value>
        public virtual IEnumerable<OpcSubscription> Subscriptions
        {
            get { return Enumerable.Empty<OpcSubscription>(); }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets the sessions served by the server.
        /// </summary>
        /// <returns>The <see cref="Sessions"/> of the server.</returns>
        protected virtual IEnumerable<OpcSession> GetSessionsCore()
        {
            return this.Sessions;
        }

        /// <summary>
        /// Gets the subscriptions created by the server.
        /// </summary>
        /// <returns>The <see cref="Subscriptions"/> of the server.</returns>
        protected virtual IEnumerable<OpcSubscription> GetSubscriptionCore()
        {
            return this.Subscriptions;
        }

        #endregion
    }
}
