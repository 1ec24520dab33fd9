namespace Opc.DaldaNix.Server {
    using System;
    using Opc.Ua;

    /// <summary>
    /// Represents the main access control list for the OPC UA server and configures user name identities (name and password).
    /// </summary>
    public class OpcUserNameAcl : OpcAccessControlList {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUserNameAcl"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="OpcServerBase"/> owning the access control list.</param>
        public OpcUserNameAcl(OpcServerBase owner)
            : base(owner, OpcAccessControlMode.Whitelist, OpcAccessControlMode.Whitelist) {
        }

        /// <summary>
        /// Tells the base list which authentication kind this list handles. The meaning of the
        /// value is defined by the base class.
        /// </summary>
        internal override int GetUserTokenTypeValue() { return 1; }

        /// <summary>
        /// Adds an access control entry for an identity with the specified <paramref name="userName"/> and <paramref name="password"/>
        /// to the current <see cref="OpcUserNameAcl"/>.
        /// </summary>
        /// <param name="userName">The user name of the identity to be added.</param>
        /// <param name="password">The password of the identity to be added.</param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(string userName, string password) {
            // userName uses the validator's default rules, which may be stricter than a null
            // check. password is only required to be non-null, so an empty password is accepted
            // here.
            ArgumentValidator.Ensure(userName, "userName");
            ArgumentValidator.Ensure(password, "password", false);

            var identity = new OpcServerIdentity(userName, password);

            return AddEntry(new OpcPrincipal(identity));
        }

        /// <summary>
        /// Adds an access control entry for an identity with the specified <paramref name="userName"/> and <paramref name="password"/>
        /// to the current <see cref="OpcUserNameAcl"/>.
        /// </summary>
        /// <param name="userName">The user name of the identity to be added.</param>
        /// <param name="password">The password of the identity to be added.</param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(string userName, byte[] password) {
            // Same checks as the string overload. The byte array is passed on to OpcServerIdentity
            // as it is.
            ArgumentValidator.Ensure(userName, "userName");
            ArgumentValidator.Ensure(password, "password", false);

            var identity = new OpcServerIdentity(userName, password);

            return AddEntry(new OpcPrincipal(identity));
        }

        /// <summary>
        /// Adds an access control entry for an identity with the specified <paramref name="userName"/> and <paramref name="password"/>
        /// to the current <see cref="OpcUserNameAcl"/> and specifies whether the identity is allowed or denied to perform OPC operations.
        /// </summary>
        /// <param name="userName">The user name of the identity to be added.</param>
        /// <param name="password">The password of the identity to be added.</param>
        /// <param name="operationAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to perform OPC operations.
        /// </param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(string userName, string password, OpcAccessControlMode operationAccessMode) {
            ArgumentValidator.Ensure(userName, "userName");
            ArgumentValidator.Ensure(password, "password", false);

            var identity = new OpcServerIdentity(userName, password);

            return AddEntry(new OpcPrincipal(identity), operationAccessMode);
        }

        /// <summary>
        /// Adds an access control entry for an identity with the specified <paramref name="userName"/> and <paramref name="password"/>
        /// to the current <see cref="OpcUserNameAcl"/> and specifies whether the identity is allowed or denied to perform OPC operations.
        /// </summary>
        /// <param name="userName">The user name of the identity to be added.</param>
        /// <param name="password">The password of the identity to be added.</param>
        /// <param name="operationAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to perform OPC operations.
        /// </param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(string userName, byte[] password, OpcAccessControlMode operationAccessMode) {
            ArgumentValidator.Ensure(userName, "userName");
            ArgumentValidator.Ensure(password, "password", false);

            var identity = new OpcServerIdentity(userName, password);

            return AddEntry(new OpcPrincipal(identity), operationAccessMode);
        }

        /// <summary>
        /// Adds an access control entry for an identity with the specified <paramref name="userName"/> and <paramref name="password"/>
        /// to the current <see cref="OpcUserNameAcl"/> and specifies whether the identity is allowed or denied to perform OPC operations
        /// and to access endpoints.
        /// </summary>
        /// <param name="userName">The user name of the identity to be added.</param>
        /// <param name="password">The password of the identity to be added.</param>
        /// <param name="operationAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to perform OPC operations.
        /// </param>
        /// <param name="endpointAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to access endpoints.
        /// </param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(string userName, string password, OpcAccessControlMode operationAccessMode, OpcAccessControlMode endpointAccessMode) {
            ArgumentValidator.Ensure(userName, "userName");
            ArgumentValidator.Ensure(password, "password", false);

            // Each overload wraps the credentials in a new OpcServerIdentity and OpcPrincipal.
            // Adding the same user twice therefore creates separate entries, and the first
            // matching entry wins in findIdentity.
            var principal = new OpcPrincipal(new OpcServerIdentity(userName, password));

            return AddEntry(principal, operationAccessMode, endpointAccessMode);
        }

        /// <summary>
        /// Adds an access control entry for an identity with the specified <paramref name="userName"/> and <paramref name="password"/>
        /// to the current <see cref="OpcUserNameAcl"/> and specifies whether the identity is allowed or denied to perform OPC operations
        /// and to access endpoints.
        /// </summary>
        /// <param name="userName">The user name of the identity to be added.</param>
        /// <param name="password">The password of the identity to be added.</param>
        /// <param name="operationAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to perform OPC operations.
        /// </param>
        /// <param name="endpointAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to access endpoints.
        /// </param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(string userName, byte[] password, OpcAccessControlMode operationAccessMode, OpcAccessControlMode endpointAccessMode) {
            ArgumentValidator.Ensure(userName, "userName");
            ArgumentValidator.Ensure(password, "password", false);

            var principal = new OpcPrincipal(new OpcServerIdentity(userName, password));

            return AddEntry(principal, operationAccessMode, endpointAccessMode);
        }

        /// <summary>
        /// Adds an access control entry for the specified <paramref name="identity"/> to the current <see cref="OpcUserNameAcl"/>.
        /// </summary>
        /// <param name="identity">The <see cref="OpcServerIdentity"/> object to add.</param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(OpcServerIdentity identity) {
            // Only OpcServerIdentity entries can ever match a user name token. See findIdentity.
            ArgumentValidator.Ensure(identity, "identity", false);

            return AddEntry(new OpcPrincipal(identity));
        }

        /// <summary>
        /// Adds an access control entry for the specified <paramref name="identity"/> to the current
        /// <see cref="OpcUserNameAcl"/> and specifies whether the identity is allowed or denied to perform OPC operations.
        /// </summary>
        /// <param name="identity">The <see cref="OpcServerIdentity"/> object to add.</param>
        /// <param name="operationAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to perform OPC operations.
        /// </param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(OpcServerIdentity identity, OpcAccessControlMode operationAccessMode) {
            ArgumentValidator.Ensure(identity, "identity", false);

            var principal = new OpcPrincipal(identity);

            return AddEntry(principal, operationAccessMode);
        }

        /// <summary>
        /// Adds an access control entry for the specified <paramref name="identity"/> to the current
        /// <see cref="OpcUserNameAcl"/> and specifies whether the identity is allowed or denied to perform OPC operations
        /// and to access endpoints.
        /// </summary>
        /// <param name="identity">The <see cref="OpcServerIdentity"/> object to add.</param>
        /// <param name="operationAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to perform OPC operations.
        /// </param>
        /// <param name="endpointAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that specifies if the identity is allowed or denied to access endpoints.
        /// </param>
        /// <returns>
        /// The resulting <see cref="OpcAccessControlEntry"/> object created for the given <see cref="OpcServerIdentity"/>.
        /// </returns>
        public OpcAccessControlEntry AddEntry(OpcServerIdentity identity, OpcAccessControlMode operationAccessMode, OpcAccessControlMode endpointAccessMode) {
            ArgumentValidator.Ensure(identity, "identity", false);

            var principal = new OpcPrincipal(identity);

            return AddEntry(principal, operationAccessMode, endpointAccessMode);
        }

        /// <summary>
        /// Filters an <see cref="OpcPrincipal"/> for the specified <paramref name="identityToken"/>.
        /// </summary>
        /// <param name="identityToken">
        /// A user name identity token that contains the credentials of the client.
        /// </param>
        /// <returns>
        /// The resulting <see cref="OpcPrincipal"/> object for the matching <see cref="OpcServerIdentity"/>.
        /// </returns>
        public override OpcPrincipal Authenticate(object identityToken) {
            // Any token that is not a UserNameIdentityToken, including null, falls through and
            // returns null. That lets other lists or the caller decide what to do.
            var userNameToken = identityToken as UserNameIdentityToken;

            if (userNameToken != null) {
                OpcIdentity actualIdentity = null;

                // A failure while matching, such as an undecryptable password, is turned into
                // BadIdentityTokenRejected. This way the client gets a proper status instead of an
                // unhandled exception.
                try {
                    actualIdentity = findIdentity(userNameToken);
                }
                catch (Exception ex) {
                    // Only the user name goes into the message text. The password is never
                    // included.
                    var message = new Opc.Ua.TranslationInfo(
                        OpcXml.OpcDaldaNix.Domain,
                        "IdentityTokenRejected",
                        "Token with user name '{0}' is invalid.",
                        new object[] { userNameToken.UserName });
                    var exception = new Opc.Ua.ServiceResultException(
                        new Opc.Ua.ServiceResult(
                            ex,
                            StatusCodes.BadIdentityTokenRejected,
                            OpcXml.OpcDaldaNix.Domain,
                            OpcXml.OpcDaldaNix.Culture,
                            new Opc.Ua.LocalizedText(message)));
                    // Uses the owning server's system context so that the status and localized
                    // text reach the client through the normal service fault path.
                    var opcException = new OpcException(Owner.SystemContext, exception);

                    throw opcException;
                }

                // When no identity matches, the method returns null, the same as for a foreign
                // token type, instead of throwing.
                if (actualIdentity != null) {
                    Opc.Ua.Utils.Trace("Identity is accepted for user name '{0}'.", actualIdentity.DisplayName);

                    // Returns a new principal built on the stored identity. The entry's own
                    // principal is not returned.
                    return new OpcPrincipal(actualIdentity);
                }
            }

            return null;
        }

        /// <summary>
        /// Scans entries in order and returns the first OpcServerIdentity that matches both name
        /// and decrypted password. Entries with other identity types are skipped.
        /// </summary>
        private OpcServerIdentity findIdentity(UserNameIdentityToken token) {
            foreach (var entry in Entries) {
                var identity = entry.Principal.Identity as OpcServerIdentity;

                if (identity != null && identity.Matches(token.UserName, token.DecryptedPassword)) {
                    return identity;
                }
            }

            return null;
        }
    }
}
