using System.Collections.Concurrent;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the identity of a service request.
    /// </summary>
    public class OpcPrincipal
    {
        private OpcIdentity iIdentity;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPrincipal"/> class with the
        /// specified <paramref name="identity"/>.
        /// </summary>
        /// 
        /// <param name="identity">
        /// The identity for the service request.
        /// </param>
        public OpcPrincipal(OpcIdentity identity) {
            // The identity is required, so Identity never returns null for a constructed
            // principal.
            ArgumentValidator.a(identity, "identity");

            iIdentity = identity;
        }

        /// <summary>
        /// Gets the identity of an entity.
        /// </summary>
        /// 
        /// <value>
        /// The identity for a service request.
        /// </value>
        public OpcIdentity Identity => iIdentity;
    }
}
