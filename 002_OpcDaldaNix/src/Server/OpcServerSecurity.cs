namespace Opc.DaldaNix.Server
{
    using Opc.Ua;
    using Opc.Ua.Server;
    using Opc.DaldaNix;
    using Opc.DaldaNix.Services;
    using System;
    using System.Collections.Generic;
    using System.Security.Authentication;

    /// <summary>Represents the security configuration of a server.</summary>
    public class OpcServerSecurity : Opc.DaldaNix.OpcSecurity
    {
        // This fields are used to accumulate the ACLs which make the server enable or
        // disable endpoints or operations. The entries are checked in the order they were added.
        private readonly List<OpcAccessControlList> m_accessControlLists;
        private readonly OpcAccessControlListReadOnlyCollection m_readOnlyAccessControlLists;
        private readonly OpcAnonymousAcl m_anonymousAcl;
        private readonly OpcCertificateAcl m_certificateAcl;
        private readonly OpcSecurityPolicyCollection m_endpointPolicies;
        private readonly OpcIssuedTokenAcl m_issuedTokenAcl;
        private readonly OpcUserNameAcl m_userNameAcl;

        /// <summary>Initializes a new instance of the <see cref="OpcServerSecurity"/> class.</summary>
        internal OpcServerSecurity(OpcServerBase owner)
            : base(owner)
        {
            m_accessControlLists = new List<OpcAccessControlList>();
            m_readOnlyAccessControlLists = new OpcAccessControlListReadOnlyCollection(m_accessControlLists);
            m_anonymousAcl = new OpcAnonymousAcl(owner);
            // List order is the evaluation order: anonymous, user name, certificate, then issued
            // token.
            m_accessControlLists.Add(this.AnonymousAcl);
            m_userNameAcl = new OpcUserNameAcl(owner);
            m_accessControlLists.Add(this.UserNameAcl);
            m_certificateAcl = new OpcCertificateAcl(owner);
            m_accessControlLists.Add(this.CertificateAcl);
            m_issuedTokenAcl = new OpcIssuedTokenAcl(owner);
            m_accessControlLists.Add(this.IssuedTokenAcl);
            // Endpoint policies are not an access control list, so they are not in the evaluated
            // list.
            m_endpointPolicies = new OpcSecurityPolicyCollection(owner);
        }

        #region Properties

        /// <summary>Gets a read-only collection of <see cref="OpcAccessControlList"/> objects.</summary>
        public OpcAccessControlListReadOnlyCollection AccessControlLists
        {
            get { return m_readOnlyAccessControlLists; }
        }

        /// <summary>Gets the <see cref="OpcAnonymousAcl"/> object.</summary>
        public OpcAnonymousAcl AnonymousAcl
        {
            get { return m_anonymousAcl; }
        }

        /// <summary>Gets the <see cref="OpcCertificateAcl"/> object.</summary>
        public OpcCertificateAcl CertificateAcl
        {
            get { return m_certificateAcl; }
        }

        /// <summary>Gets the <see cref="OpcSecurityPolicyCollection"/> object.</summary>
        public OpcSecurityPolicyCollection EndpointPolicies
        {
            get { return m_endpointPolicies; }
        }

        /// <summary>Gets the <see cref="OpcIssuedTokenAcl"/> object.</summary>
        public OpcIssuedTokenAcl IssuedTokenAcl
        {
            get { return m_issuedTokenAcl; }
        }

        /// <summary>Gets the <see cref="OpcUserNameAcl"/> object.</summary>
        public OpcUserNameAcl UserNameAcl
        {
            get { return m_userNameAcl; }
        }

        #endregion

        #region Methods

        /// <summary>Authenticates the user token of a session.</summary>
        public OpcPrincipal Authenticate(Object identityToken)
        {
            OpcPrincipal principal = null;

            // The first enabled list that returns a principal wins; later lists are not asked.
            foreach (OpcAccessControlList container in m_accessControlLists)
            {
                if (container.IsEnabled)
                {
                    principal = container.Authenticate(identityToken);

                    if (principal != null)
                    {
                        break;
                    }
                }
            }

            // Null when no enabled list accepted the token, including when all lists are disabled.
            return principal;
        }

        /// <summary>Authenticates the user token with which a session is activated in the specified operation context.</summary>
        internal OpcPrincipal Authenticate(OpcOperationContext context, OpcIdentityToken identityToken)
        {
            // The enabled lists judge the stack's token that the identity token wraps.
            return this.Authenticate(identityToken.GetContent<UserIdentityToken>());
        }

        /// <summary>Determines whether the specified principal has access to this endpoint.</summary>
        public Boolean IsEndpointEnabled(OpcPrincipal principal)
        {
            // Uses the endpoint of the current call context.
            return this.IsEndpointEnabled(principal, OpcEndpointIdentity.GetCurrent());
        }

        /// <summary>Determines whether the specified principal has access to one of the specified endpoints.</summary>
        public Boolean IsEndpointEnabled(OpcPrincipal principal, OpcEndpointIdentity endpoint)
        {
            ArgumentGuard.NotNull(principal, "principal", false);
            ArgumentGuard.NotNull(endpoint, "endpoint", false);

            foreach (OpcAccessControlList container in m_accessControlLists)
            {
                // Any one enabled list that allows is enough; disabled lists are skipped.
                if (container.IsEnabled && container.IsEndpointEnabled(principal, endpoint))
                {
                    return true;
                }
            }

            // No enabled list means no endpoint is enabled.
            return false;
        }

        /// <summary>Determines whether the specified principal has no access to this endpoint.</summary>
        public Boolean IsEndpointDisabled(OpcPrincipal principal)
        {
            return this.IsEndpointDisabled(principal, OpcEndpointIdentity.GetCurrent());
        }

        /// <summary>Determines whether the specified principal has no access to one of the specified endpoints.</summary>
        public Boolean IsEndpointDisabled(OpcPrincipal principal, OpcEndpointIdentity endpoint)
        {
            ArgumentGuard.NotNull(principal, "principal", false);
            ArgumentGuard.NotNull(endpoint, "endpoint", false);

            foreach (OpcAccessControlList container in m_accessControlLists)
            {
                // Any one enabled list that disables is enough; being enabled by another list does
                // not cancel this.
                if (container.IsEnabled && container.IsEndpointDisabled(principal, endpoint))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Determines whether the operation is allowed for the specified principal.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="principal"/> or <paramref name="operation"/>
        /// is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public Boolean IsOperationAllowed(OpcPrincipal principal, OpcOperationType operation)
        {
            ArgumentGuard.NotNull(principal, "principal", false);
            ArgumentGuard.NotNull(operation, "operation", false);

            foreach (OpcAccessControlList container in m_accessControlLists)
            {
                // Granted as soon as one enabled list allows; no list allowing means false.
                if (container.IsEnabled && container.IsOperationAllowed(principal, operation))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Determines whether the operation is allowed for the specified principal.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="principal"/> is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public Boolean IsOperationAllowed(OpcPrincipal principal, OpcRequestType operation)
        {
            return this.IsOperationAllowed(principal, new OpcRequestOperationType(operation));
        }

        /// <summary>Determines whether the operation is denied for the specified principal.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="principal"/> or <paramref name="operation"/>
        /// is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public Boolean IsOperationDenied(OpcPrincipal principal, OpcOperationType operation)
        {
            ArgumentGuard.NotNull(principal, "principal", false);
            ArgumentGuard.NotNull(operation, "operation", false);

            foreach (OpcAccessControlList container in m_accessControlLists)
            {
                // Denied as soon as one enabled list denies; allowed and denied are asked
                // separately and can both be true.
                if (container.IsEnabled && container.IsOperationDenied(principal, operation))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Determines whether the operation is denied for the specified principal.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="principal"/> is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public Boolean IsOperationDenied(OpcPrincipal principal, OpcRequestType operation)
        {
            return this.IsOperationDenied(principal, new OpcRequestOperationType(operation));
        }

        /// <summary>Resets all <see cref="OpcAccessControlList"/> objects.</summary>
        internal void ResetAll()
        {
            // Resets every list, including disabled ones.
            foreach (OpcAccessControlList container in m_accessControlLists)
            {
                container.Configure();
            }
        }

        #endregion
    }
}
